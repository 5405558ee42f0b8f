// Stand-in for UnityEngine.Object (engine): names, Unity's "destroyed equals null" rule, Instantiate, Destroy and the scene-wide finds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceID = 1;
		readonly int instanceID = nextInstanceID++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

		public int GetInstanceID() { return instanceID; }

		/// <summary>
		/// Uses the short type name, where Unity gives the namespace-qualified one, as in "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return instanceID; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if(xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// Instantiate

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Cloner.Clone(original, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, position, rotation); }

		// Destroy

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if(IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root when given a child, where Unity only accepts root objects and warns
			// otherwise.
			if(go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		// Finds: active scene objects only, as Unity's

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.Find(type, false).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.ToTypedArray(Engine.Find(type, false), type); }
	}
}
