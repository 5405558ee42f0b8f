// Stand-in for Unity's serializer (engine): which fields Unity serializes, the values its loader leaves in them (strings empty, lists and
// arrays empty, [Serializable] classes created), and blank placeholders for the object references a scene leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class SerializedFields
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> allCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields Unity would serialize on this type: public or [SerializeField]/[SerializeReference], not static, readonly or [NonSerialized].</summary>
		public static FieldInfo[] Serialized(Type type)
		{
			if(serializedCache.TryGetValue(type, out var fields)) return fields;
			fields = AllFields(type).Where(f => !f.IsInitOnly && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false))
				&& IsSerializableType(f.FieldType)).ToArray();
			serializedCache[type] = fields;
			return fields;
		}

		internal static FieldInfo[] AllFields(Type type)
		{
			if(allCache.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for(var t = type; t != null && t != typeof(object); t = t.BaseType) list.AddRange(t.GetFields(All));
			fields = list.ToArray();
			allCache[type] = fields;
			return fields;
		}

		static bool IsSerializableType(Type t)
		{
			if(typeof(Delegate).IsAssignableFrom(t)) return false;
			if(t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if(IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
			if(t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
			// Any struct and any interface type passes here, whereas Unity needs [Serializable] on
			// a custom struct and serializes an interface-typed field only with
			// [SerializeReference], so such public fields are copied by CopyFields here but
			// skipped by Unity.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || t.IsInterface || typeof(Object).IsAssignableFrom(t)
				|| t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !IsList(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		/// <summary>What Unity's serializer leaves in a new object's fields: empty strings, lists and arrays; created [Serializable] classes.</summary>
		public static void FillPlain(object obj) { FillPlain(obj, 0); }

		static void FillPlain(object obj, int depth)
		{
			// Nesting stops after seven levels (depths 0 to 6), whereas Unity's serializer goes
			// ten levels deep.
			if(obj == null || depth > 6) return;
			foreach(var f in Serialized(obj.GetType()))
			{
				if(f.IsDefined(typeof(SerializeReference), false)) continue;
				var t = f.FieldType;
				var value = f.GetValue(obj);
				if(value == null)
				{
					if(t == typeof(string)) value = "";
					else if(t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if(IsList(t)) value = Activator.CreateInstance(t);
					else if(IsPlainClass(t)) value = Activator.CreateInstance(t, true);
					else continue;
					f.SetValue(obj, value);
				}
				if(IsPlainClass(t)) FillPlain(value, depth + 1);
			}
		}

		/// <summary>
		/// Host side: every unset object reference in the serialized fields of the game's own scripts under root gets a blank
		/// placeholder of the field's type; the engine's components keep their own defaults.
		/// </summary>
		public static void FillPlaceholders(GameObject root)
		{
			foreach(var go in root.Walk(true).ToArray())
			{
				foreach(var c in go.components.ToArray())
				{
					if(!IsEngineType(c.GetType())) FillPlaceholders(c, 0);
				}
			}
		}

		static void FillPlaceholders(object obj, int depth)
		{
			if(obj == null || depth > 6) return;
			FillPlain(obj);
			foreach(var f in Serialized(obj.GetType()))
			{
				if(f.IsDefined(typeof(SerializeReference), false)) continue;
				var value = f.GetValue(obj);
				if(typeof(Object).IsAssignableFrom(f.FieldType))
				{
					if((value as Object) == null)
					{
						var placeholder = Placeholder(f.FieldType, f.Name);
						if(placeholder != null) f.SetValue(obj, placeholder);
					}
				}
				else if(value != null && IsPlainClass(f.FieldType))
				{
					FillPlaceholders(value, depth + 1);
				}
			}
		}

		/// <summary>A blank object of the type: a component on a detached asset object, a config asset, or an empty engine object.</summary>
		public static Object Placeholder(Type type, string name)
		{
			if(type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			if(type == typeof(GameObject)) return Engine.CreateAsset(() => new GameObject(name));
			if(typeof(Component).IsAssignableFrom(type))
			{
				return Engine.CreateAsset(() =>
				{
					var go = typeof(RectTransform).IsAssignableFrom(type) || IsUiType(type) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
					return (Object)go.AddComponent(type);
				});
			}
			if(typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			var obj = ctor != null ? (Object)ctor.Invoke(null) : (Object)RuntimeHelpers.GetUninitializedObject(type);
			obj.name = name;
			return obj;
		}

		static bool IsUiType(Type t) { return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace.StartsWith("TMPro")); }

		// ---- Copies for Instantiate ----

		internal static bool IsEngineType(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("Febucci") || ns.StartsWith("Shapes") || ns.StartsWith("Vectrosity");
		}

		/// <summary>Copies what Unity's Instantiate copies from one object to its clone: serialized fields of game scripts, the whole state of engine objects.</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool engine = IsEngineType(from.GetType());
			var fields = engine ? AllFields(from.GetType()) : Serialized(from.GetType());
			foreach(var f in fields)
			{
				if(f.IsStatic || f.IsLiteral) continue;
				if(engine && (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)
					|| f.DeclaringType == typeof(Transform))) continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map, engine, 0));
			}
		}

		static readonly Dictionary<Type, bool> holdsReferences = new Dictionary<Type, bool>();

		static bool HoldsReferences(Type t)
		{
			if(holdsReferences.TryGetValue(t, out bool holds)) return holds;
			holdsReferences[t] = false;
			holds = AllFields(t).Any(f => !f.IsStatic && (!f.FieldType.IsValueType || (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && HoldsReferences(f.FieldType))));
			holdsReferences[t] = holds;
			return holds;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if(value == null) return null;
			var t = value.GetType();
			if(value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if(t.IsPrimitive || t.IsEnum || value is string || depth > 8) return value;
			if(value is Delegate) return null;
			if(t.IsValueType)
			{
				if(!HoldsReferences(t)) return value;
				// A struct holding references (weighted targets, say): the boxed copy gets its references remapped.
				foreach(var f in AllFields(t))
				{
					if(!f.IsStatic && !f.IsLiteral) f.SetValue(value, CopyValue(f.GetValue(value), map, engine, depth + 1));
				}
				return value;
			}
			if(value is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine, depth + 1), i);
				return copy;
			}
			if(IsList(t))
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach(var item in (IList)value)
				{
					var c = CopyValue(item, map, engine, depth + 1);
					if(c != null || !(item is Delegate)) copy.Add(c);
				}
				return copy;
			}
			if(engine && t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
			{
				return Activator.CreateInstance(t, value);
			}
			if((engine && !t.IsDefined(typeof(CompilerGeneratedAttribute), false)) || t.IsDefined(typeof(SerializableAttribute), false))
			{
				var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if(ctor == null) return value;
				var copy = ctor.Invoke(null);
				bool inner = engine || IsEngineType(t);
				foreach(var f in inner ? AllFields(t) : Serialized(t))
				{
					if(f.IsStatic || f.IsLiteral) continue;
					f.SetValue(copy, CopyValue(f.GetValue(value), map, inner, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}
}
