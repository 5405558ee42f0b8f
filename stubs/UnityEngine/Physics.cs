// Stand-in for UnityEngine's physics (engine): Physics.Raycast against the scene's box and sphere colliders with layer masks,
// RaycastHit, Collider/BoxCollider/SphereCollider; Rigidbody is inert (nothing is simulated).
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// Hits only from outside: a ray starting inside the collider does not hit it, as in Unity.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if(!Intersect(ray, out distance, out normal) || distance > maxDistance) return false;
			hitInfo.m_Collider = this;
			hitInfo.m_Distance = distance;
			hitInfo.m_Point = ray.GetPoint(distance);
			hitInfo.m_Normal = normal;
			return true;
		}

		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the collider's local space (rotation and scale included); the ray parameter
		// is the same in both spaces because the map is linear.
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for(int i = 0; i < 3; i++)
			{
				if(Math.Abs(d[i]) < 1e-12f)
				{
					if(o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				float s = -1f;
				if(t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if(t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				if(t2 < tmax) tmax = t2;
				if(tmin > tmax) return false;
			}
			if(axis < 0 || tmin < 0f) return false;
			distance = tmin;
			Vector3 localNormal = Vector3.zero;
			localNormal[axis] = sign;
			// Normals go through the inverse transpose.
			normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius();
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = Vector3.Dot(oc, oc) - r * r;
			if(cc < 0f) return false;
			float disc = b * b - cc;
			if(disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if(t < 0f) return false;
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 linearVelocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		// Nothing is simulated: forces change nothing.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { }
	}

	public static class Physics
	{
		// The nearest enabled collider on an active object whose layer is in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			foreach(Collider col in Object.FindObjectsOfType<Collider>())
			{
				if(col == null || !col.enabled || !col.gameObject.activeInHierarchy) continue;
				if((layerMask & (1 << col.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if(col.Raycast(ray, out hit, best))
				{
					if(!found || hit.distance < best)
					{
						best = hit.distance;
						hitInfo = hit;
						found = true;
					}
				}
			}
			return found;
		}
	}
}
