/*
 * Records the writable static fields and readonly static collections of the game and host
 * assemblies when the test assembly loads, and writes those values back on each Restore.
 * Collections are copied on record so that tests mutating them cannot change the snapshot. Restore
 * assigns another copy to assignable fields and refills readonly collections in place. Holder
 * objects with a writable Value property also get that inner value put back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tests
{
	/// <summary>
	/// The static fields of the game and its stand-ins, put back after each test as a fresh process has them
	/// (view mode, build flags, uid lookups, pools, the current language, the screen size...), recorded when the tests load.
	/// </summary>
	static class StaticState
	{
		/// <summary>
		/// Runs before any test touches the game, so the snapshot holds load-time values.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RecordAtLoad()
		{
			saved = Record();
		}

		class Saved
		{
			public FieldInfo field;
			public object value;
			public object inner;
		}

		static List<Saved> saved;

		public static void Restore()
		{
			foreach(var s in saved)
			{
				var current = s.field.GetValue(null);
				if(s.value is ICollection)
				{
					// A fresh copy each time keeps the snapshot unchanged for the next Restore.
					if(!s.field.IsInitOnly) s.field.SetValue(null, Copy(s.value));
					else Refill(current, s.value);
				}
				else if(!s.field.IsInitOnly)
				{
					s.field.SetValue(null, s.value);
				}
				if(s.inner != null) s.value.GetType().GetProperty("Value").SetValue(s.value, s.inner);
			}
		}

		static List<Saved> Record()
		{
			var list = new List<Saved>();
			var assemblies = new[] { typeof(Main).Assembly, typeof(Host.GameHost).Assembly };
			foreach(var type in assemblies.SelectMany(a => a.GetTypes()))
			{
				// Static fields of open generic types have no readable value.
				if(type.ContainsGenericParameters || type.IsEnum || type.IsInterface) continue;
				foreach(var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsLiteral) continue;
					object value;
					// A field whose read throws, such as from a failing type initializer, is left
					// out of the snapshot.
					try { value = f.GetValue(null); }
					catch(Exception) { continue; }
					// A readonly field that is not a collection cannot be assigned back, so it is
					// not recorded.
					if(f.IsInitOnly && !(value is ICollection)) continue;
					var s = new Saved { field = f, value = value is ICollection ? Copy(value) : value };
					var valueProperty = value?.GetType().GetProperty("Value");
					if(value != null && !(value is ICollection) && value.GetType().IsClass && valueProperty != null && valueProperty.CanWrite && valueProperty.GetIndexParameters().Length == 0)
					{
						s.inner = valueProperty.GetValue(value);
					}
					list.Add(s);
				}
			}
			return list;
		}

		static object Copy(object collection)
		{
			var type = collection.GetType();
			if(type.IsArray) return ((Array)collection).Clone();
			// Picks a copy constructor such as List<T>(IEnumerable<T>); with none, the same
			// instance is returned and shared.
			var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(type)
				&& c.GetParameters()[0].ParameterType != typeof(int));
			return ctor != null ? ctor.Invoke(new[] { collection }) : collection;
		}

		static void Refill(object current, object snapshot)
		{
			if(current is IDictionary d && snapshot is IDictionary sd)
			{
				d.Clear();
				foreach(DictionaryEntry e in sd) d[e.Key] = e.Value;
			}
			else if(current is IList l && snapshot is IList sl && !l.IsFixedSize)
			{
				l.Clear();
				foreach(var item in sl) l.Add(item);
			}
			else
			{
				// Handles sets and other collections through a parameterless Clear and a
				// one-argument Add.
				current.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(current, null);
				var add = current.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
				if(add != null) foreach(var item in (IEnumerable)snapshot) add.Invoke(current, new[] { item });
			}
		}
	}
}
