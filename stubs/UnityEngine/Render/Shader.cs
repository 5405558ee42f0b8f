// Stand-in for UnityEngine's Shader and Material (rendering, inert): property ids are stable per name, and a material keeps
// the values it is given so a Get returns what the last Set stored.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly object gate = new object();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>The same name always gives the same id for the life of the process; different names give different ids.</summary>
		public static int PropertyToID(string name)
		{
			name = name ?? "";
			lock(gate)
			{
				int id;
				if(!ids.TryGetValue(name, out id))
				{
					id = ids.Count + 1;
					ids.Add(name, id);
				}
				return id;
			}
		}

		/// <summary>Nothing is compiled here: every name finds a shader object of that name (one per name).</summary>
		public static Shader Find(string name)
		{
			name = name ?? "";
			lock(gate)
			{
				Shader shader;
				if(!found.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					found[name] = shader;
				}
				return shader;
			}
		}
	}

	public class Material : Object
	{
		static readonly int ColorId = Shader.PropertyToID("_Color");
		static readonly int MainTexId = Shader.PropertyToID("_MainTex");

		Dictionary<int, Color> colors;
		Dictionary<int, float> floats;
		Dictionary<int, int> ints;
		Dictionary<int, Texture> textures;
		Dictionary<int, Vector2> offsets;

		public Shader shader { get; set; }

		// For blank placeholders made by the engine stand-in.
		Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		/// <summary>A copy with the source's shader, name and all stored values.</summary>
		public Material(Material source)
		{
			if(source == null) return;
			shader = source.shader;
			name = source.name;
			if(source.colors != null) colors = new Dictionary<int, Color>(source.colors);
			if(source.floats != null) floats = new Dictionary<int, float>(source.floats);
			if(source.ints != null) ints = new Dictionary<int, int>(source.ints);
			if(source.textures != null) textures = new Dictionary<int, Texture>(source.textures);
			if(source.offsets != null) offsets = new Dictionary<int, Vector2>(source.offsets);
		}

		/// <summary>The main colour, "_Color".</summary>
		public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }

		/// <summary>The main texture, "_MainTex".</summary>
		public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
		public bool HasProperty(int nameID)
		{
			return (colors != null && colors.ContainsKey(nameID)) || (floats != null && floats.ContainsKey(nameID))
				|| (ints != null && ints.ContainsKey(nameID)) || (textures != null && textures.ContainsKey(nameID))
				|| (offsets != null && offsets.ContainsKey(nameID));
		}

		// Colours: an unset colour reads as white, the default the usual shaders declare for their colour properties.
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { (colors ??= new Dictionary<int, Color>())[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID)
		{
			Color value;
			return colors != null && colors.TryGetValue(nameID, out value) ? value : Color.white;
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { (floats ??= new Dictionary<int, float>())[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID)
		{
			float value;
			return floats != null && floats.TryGetValue(nameID, out value) ? value : 0f;
		}

		public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
		public void SetInt(int nameID, int value) { (ints ??= new Dictionary<int, int>())[nameID] = value; }
		public int GetInt(string name) { return GetInt(Shader.PropertyToID(name)); }
		public int GetInt(int nameID)
		{
			int value;
			return ints != null && ints.TryGetValue(nameID, out value) ? value : 0;
		}

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { (textures ??= new Dictionary<int, Texture>())[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID)
		{
			Texture value;
			return textures != null && textures.TryGetValue(nameID, out value) ? value : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public void SetTextureOffset(int nameID, Vector2 value) { (offsets ??= new Dictionary<int, Vector2>())[nameID] = value; }
		public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
		public Vector2 GetTextureOffset(int nameID)
		{
			Vector2 value;
			return offsets != null && offsets.TryGetValue(nameID, out value) ? value : Vector2.zero;
		}
	}
}
