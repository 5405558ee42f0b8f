// Stand-in for the engine's message calls (engine): finds Awake, Update, OnLevelLoad... by name through reflection, private ones too, the most derived winning.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// Methods named so, most derived type first, one per parameter count.
		internal static MethodInfo[] Find(Type type, string name)
		{
			if(cache.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for(var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach(var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if(list.Exists(o => o.GetParameters().Length == m.GetParameters().Length)) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		internal static MethodInfo FindNoArgs(Type type, string name)
		{
			foreach(var m in Find(type, name)) if(m.GetParameters().Length == 0) return m;
			return null;
		}

		// Invokes the receiver's method with the value (or none); returns what it returned.
		internal static object Invoke(object target, string name, object value)
		{
			MethodInfo best = null;
			foreach(var m in Find(target.GetType(), name))
			{
				var ps = m.GetParameters();
				if(ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
				if(ps.Length == 0 && best == null) best = m;
			}
			if(best == null) return null;
			try
			{
				return best.Invoke(target, best.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Calls a message on a component; an IEnumerator result runs as a coroutine. Returns whether it had the method.
		internal static bool Call(Component target, string name, object value)
		{
			var methods = Find(target.GetType(), name);
			if(methods.Length == 0) return false;
			var result = Invoke(target, name, value);
			if(result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
			{
				mb.StartCoroutine(routine);
			}
			return true;
		}
	}
}
