/*
 * Collects every VerletPoint and VerletEdge in the scene once at Start. On each physics step it
 * triggers and iterates all points, then runs `iterations` passes over every edge.
 */
using UnityEngine;

public class TestVerlet : MonoBehaviour
{
	private VerletPoint[] points;

	private VerletEdge[] edges;

	public int iterations;

	private void Start()
	{
		points = Object.FindObjectsOfType<VerletPoint>();
		edges = Object.FindObjectsOfType<VerletEdge>();
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < points.Length; i++)
		{
			points[i].Trigger(false);
		}
		for (int j = 0; j < points.Length; j++)
		{
			points[j].Iterate();
		}
		for (int k = 0; k < iterations; k++)
		{
			for (int l = 0; l < edges.Length; l++)
			{
				edges[l].Iterate();
			}
		}
	}
}
