// Stand-in for UnityEngine.Resources and TextAsset (engine): assets the host registers by path, text files under Assets/Resources, and the find of every loaded object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if(registered.TryGetValue(path, out var list))
			{
				var found = list.FirstOrDefault(type.IsInstanceOfType);
				if(found != null) return found;
			}
			if(type.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(Application.dataPath, "Resources");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
					.FirstOrDefault(f => Path.ChangeExtension(Path.GetRelativePath(dir, f), null).Replace('\\', '/') == path) : null;
				// Any file whose path without extension matches is read as text, whatever its
				// extension, whereas Unity makes TextAssets only from text asset extensions such
				// as .txt, .json or .bytes.
				if(file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return registered.Where(p => p.Key == path || p.Key.StartsWith(path + "/")).SelectMany(p => p.Value).OfType<T>().ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.ToTypedArray(Engine.Find(type, true), type); }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text ?? ""; }
		public string text { get { return content; } }
		public override string ToString() { return content; }
	}
}
