// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and TextureFormat (rendering): nothing is drawn; a
// texture keeps its size and format.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		internal int texWidth;
		internal int texHeight;

		public virtual int width { get { return texWidth; } set { throw new NotSupportedException("Texture.width can't be set on this texture type"); } }
		public virtual int height { get { return texHeight; } set { throw new NotSupportedException("Texture.height can't be set on this texture type"); } }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		// A blank 0x0 texture, for placeholders made by the engine stand-in.
		Texture2D() { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			if(width < 0 || height < 0) throw new ArgumentException("Texture2D size can't be negative");
			format = textureFormat;
			Resize(width, height);
		}

		internal void Resize(int width, int height)
		{
			texWidth = width;
			texHeight = height;
		}

		/// <summary>Would upload to the GPU; nothing is drawn here.</summary>
		public void Apply() { }

		/// <summary>
		/// Reads from the active render target. Nothing is rendered in this build, so the screen holds no image: the
		/// area read is left as it was.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public class RenderTexture : Texture
	{
		/// <summary>The render target that ReadPixels reads from; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public int depth { get; set; }

		// A blank 0x0 target, for placeholders made by the engine stand-in.
		RenderTexture() { }

		public RenderTexture(int width, int height, int depth)
		{
			texWidth = width;
			texHeight = height;
			this.depth = depth;
		}

		public override int width { get { return texWidth; } set { texWidth = value; } }
		public override int height { get { return texHeight; } set { texHeight = value; } }
	}
}
