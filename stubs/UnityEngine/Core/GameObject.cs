// Stand-in for UnityEngine.GameObject (engine): the component list, active flags, component lookups and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keptOnLoad;
		internal bool isAsset;
		Transform transformComponent;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Engine.creatingAssets;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.Attach(this);
			this.components.Add(transformComponent);
			Engine.RegisterRoot(this);
			foreach(var t in components)
			{
				if(!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
			}
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted in this stub, where Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is accepted in this stub, where Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if(isAsset || destroyed) return false;
				for(var t = transformComponent; t != null; t = t.parent)
				{
					if(!t.gameObject.activeSelfFlag) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if(activeSelfFlag == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			bool isActive = activeInHierarchy;
			if(!wasActive && isActive) Engine.Activate(this);
			else if(wasActive && !isActive) Engine.Deactivate(this);
		}

		internal void ReplaceTransform(Transform newTransform)
		{
			newTransform.Attach(this);
			newTransform.CopyFrom(transformComponent);
			components[components.IndexOf(transformComponent)] = newTransform;
			transformComponent = newTransform;
		}

		// Components

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if(typeof(Transform).IsAssignableFrom(type))
			{
				if(!type.IsInstanceOfType(transformComponent)) ReplaceTransform((Transform)Activator.CreateInstance(type, true));
				return transformComponent;
			}
			foreach(var req in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
			{
				foreach(var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if(r != null && GetComponent(r) == null) AddComponent(r);
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			SerializedFields.FillPlain(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return Walk(includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

		// The object and its descendants in hierarchy order; inactive branches are skipped unless asked for.
		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if(!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach(var child in transformComponent.children.ToArray())
			{
				foreach(var g in child.gameObject.Walk(includeInactive)) yield return g;
			}
		}

		IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for(var t = transformComponent; t != null; t = t.parent)
			{
				if(includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
			}
		}

		// Messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(var c in components.ToArray())
			{
				if(c is MonoBehaviour) received |= Messages.Call(c, methodName, value);
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
