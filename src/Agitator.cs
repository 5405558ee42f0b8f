/*
 * Declares a component with a start position field and an empty Start.
 */
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

public class Agitator : MonoBehaviour
{
		Vector3 startPos;

		void Start()
		{
		}
}
