// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (engine): lookups forwarded to the GameObject, enabled flags and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;

		internal virtual void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if(owner != null) owner.name = value; else base.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if(enabledFlag == value) return;
				enabledFlag = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool awoken, started, enableCalled;
		// The update pass during which OnEnable last ran: a behaviour enabled in a pass joins the engine's lists for the next one.
		internal int enabledPass;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if(routine == null) throw new NullReferenceException("routine is null");
			if(!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		/// <summary>
		/// A method that isn't found gives null silently in this stub, where Unity logs that the
		/// coroutine couldn't be started.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var result = Messages.Invoke(this, methodName, value) as IEnumerator;
			return result != null ? StartCoroutine(result) : null;
		}

		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach(var co in coroutines.ToArray()) if(co.root == routine) co.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach(var co in coroutines.ToArray()) if(co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach(var co in coroutines.ToArray()) co.Stop();
		}
	}
}
