/*
 * Declares a component whose Awake does nothing.
 */
using UnityEngine;

public class VisualizerParticle : MonoBehaviour
{
		void Awake()
		{
		}
}
