// Stand-in for UnityEngine.ScriptableObject (engine): config assets created in code, awoken at once and findable.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			SerializedFields.FillPlain(so);
			Engine.scriptables.Add(so);
			Messages.Invoke(so, "Awake", null);
			Messages.Invoke(so, "OnEnable", null);
			return so;
		}
	}
}
