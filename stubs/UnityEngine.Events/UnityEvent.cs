// Stand-in for UnityEngine.Events (engine): UnityAction delegates and UnityEvent with runtime listeners (AddListener, RemoveListener, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	// Listeners are kept in the order they were added; Invoke walks a snapshot, so a listener may add or remove others.
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddDelegate(Delegate d) { if(d != null) listeners.Add(d); }
		protected void RemoveDelegate(Delegate d)
		{
			int i = listeners.LastIndexOf(d);
			if(i >= 0) listeners.RemoveAt(i);
		}
		protected Delegate[] Snapshot() { return listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void Invoke() { foreach(UnityAction a in Snapshot()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void Invoke(T0 arg0) { foreach(UnityAction<T0> a in Snapshot()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
	}
}
