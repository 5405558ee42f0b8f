/*
 * An asset holding the heights, particle prefab and ease curves for the node core animation.
 */
using UnityEngine;

public class NodeCoreParams : ScriptableObject
{
	public float restHeight;
	public float startHeight;
	public float endHeight;
	public GameObject particlePrefab;
	public AnimationCurve ease;
	public AnimationCurve easeToNextNote;
}
