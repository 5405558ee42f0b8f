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

		// Colours: an unset colour reads as white, the default the usual shaders declare for their colour properties.
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { (colors ??= new Dictionary<int, Color>())[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID)
		{
			Color value;
			return colors != null && colors.TryGetValue(nameID, out value) ? value : Color.white;
		}

		public void SetFloat(int nameID, float value) { (floats ??= new Dictionary<int, float>())[nameID] = value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { (textures ??= new Dictionary<int, Texture>())[nameID] = value; }

		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public void SetTextureOffset(int nameID, Vector2 value) { (offsets ??= new Dictionary<int, Vector2>())[nameID] = value; }
	}
}
