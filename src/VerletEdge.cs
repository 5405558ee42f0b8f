/*
 * Keeps two Verlet points at the distance they had when Init ran. Each Iterate nudges free points
 * back along the line between them, scaled by stiffness, and Deactivate detaches both points.
 */
using System;
using UnityEngine;

	public class VerletEdge : MonoBehaviour
	{
		[Range(0,1)]
		public float stiffness = 1;

		public VerletPoint pointA;
		public VerletPoint pointB;

		float length;

		public event Action<VerletEdge> Deactivated;

		public void Start ()
		{
			if (pointA != null && pointB != null) {
				Init(pointA, pointB);
			}
		}

		public void Init (VerletPoint pointA, VerletPoint pointB)
		{
			this.pointA = pointA;
			this.pointB = pointB;
			length = Vector3.Distance (pointA.Position, pointB.Position);
		}

		public void Iterate ()
		{
			if (pointA == null || pointB == null) {
				return;
			}

			float distance = Vector3.Distance (pointA.Position, pointB.Position);
			// Negative when the edge is stretched. For example, rest length 2, distance 2.5 and
			// stiffness 1 give -0.5, so two free points each move 0.25 toward each other. A fixed
			// partner leaves the whole 0.5 to the free point, and two fixed points stay put.
			float deviation = (length - distance) * stiffness;

			Vector3 direction = pointB.Position - pointA.Position;
			direction.Normalize ();

			if (!pointA.isFixed && !pointB.isFixed) {
				pointA.Position -= direction * (deviation / 2);
				pointB.Position += direction * (deviation / 2);

			} else if (pointA.isFixed && !pointB.isFixed) {
				pointB.Position += direction * deviation;
			} else if (!pointA.isFixed && pointB.isFixed) {
				pointA.Position -= direction * deviation;
			}
		}

		public void Deactivate ()
		{
			pointA = null;
			pointB = null;
			Deactivated?.Invoke (this);
		}

		void OnDrawGizmos()
		{
			if (pointA == null || pointB == null) {
				return;
			}

			Gizmos.color = Color.green;
			Gizmos.DrawLine (pointA.Position, pointB.Position);
		}
	}
