// Stand-in for UnityEngine.Transform (engine): the hierarchy with local and world position, rotation and scale, siblings and point conversions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
			parentTransform = other.parentTransform;
			if(parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
			children.AddRange(other.children);
			foreach(var c in children) c.parentTransform = this;
		}

		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; hasChanged = true; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; hasChanged = true; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; hasChanged = true; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
		{
			this.localPosition = localPosition;
			this.localRotation = localRotation;
		}

		// Conversions

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (inParent - localPos), localScl);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		// Movement

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if(relativeTo == Space.Self) localRotation = localRot * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			var q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if(dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Hierarchy

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while(t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if(p == this) return;
			var go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			if(parentTransform != null) parentTransform.children.Remove(this);
			else Engine.UnregisterRoot(go);
			parentTransform = p;
			if(p != null)
			{
				p.children.Add(this);
				go.isAsset = p.gameObject.isAsset;
			}
			else Engine.RegisterRoot(go);
			if(worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = Divide(ws, ps);
			}
			bool isActive = go.activeInHierarchy;
			if(!wasActive && isActive) Engine.Activate(go);
			else if(wasActive && !isActive) Engine.Deactivate(go);
		}

		public int GetSiblingIndex() { return parentTransform != null ? parentTransform.children.IndexOf(this) : Engine.Roots().IndexOf(gameObject); }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, whereas Unity's SetSiblingIndex also reorders
			// root objects in the scene, so SetAsLastSibling on a root does nothing.
			if(parentTransform == null) return;
			var list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// A '/'-separated path of child names below this transform.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach(var part in n.Split('/'))
			{
				if(part.Length == 0) continue;
				t = t.children.FirstOrDefault(c => c.name == part);
				if(t == null) return null;
			}
			return t;
		}
	}
}
