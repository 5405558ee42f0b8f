// Stand-in for UnityEngine's Plane (engine maths): a plane kept as unit normal and distance, with ray casts and closest points.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public Vector3 ClosestPointOnPlane(Vector3 point)
		{
			float d = Vector3.Dot(m_Normal, point) + m_Distance;
			return point - m_Normal * d;
		}

		// enter is the distance along the ray; false when parallel or when the plane is behind
		// (then enter is negative, as Unity gives it).
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if(Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString() { return "(normal:" + m_Normal.ToString() + ", distance:" + m_Distance.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ")"; }
	}
}
