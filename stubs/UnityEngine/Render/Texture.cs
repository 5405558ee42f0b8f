// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and TextureFormat (rendering): nothing is drawn, but a
// Texture2D keeps its pixels in an array, so GetPixel returns what SetPixel stored.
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
		Color[] pixels;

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

		Color[] Pixels
		{
			get
			{
				int count = texWidth * texHeight;
				if(pixels == null || pixels.Length != count) pixels = new Color[count];
				return pixels;
			}
		}

		internal void Resize(int width, int height)
		{
			texWidth = width;
			texHeight = height;
			pixels = new Color[width * height];
		}

		// Coordinates outside the texture repeat, as with the default wrap mode. y = 0 is the bottom row.
		int Index(int x, int y)
		{
			int w = texWidth, h = texHeight;
			x %= w; if(x < 0) x += w;
			y %= h; if(y < 0) y += h;
			return y * w + x;
		}

		public Color GetPixel(int x, int y)
		{
			if(texWidth == 0 || texHeight == 0) return Color.clear;
			return Pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if(texWidth == 0 || texHeight == 0) return;
			Pixels[Index(x, y)] = color;
		}

		/// <summary>All pixels, row by row from the bottom row up.</summary>
		public Color[] GetPixels()
		{
			return (Color[])Pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			var src = Pixels;
			var result = new Color[blockWidth * blockHeight];
			for(int row = 0; row < blockHeight; row++)
				Array.Copy(src, (y + row) * texWidth + x, result, row * blockWidth, blockWidth);
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			if(colors == null || colors.Length != texWidth * texHeight)
				throw new ArgumentException("SetPixels needs exactly width*height colors");
			Array.Copy(colors, Pixels, colors.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if(colors == null || colors.Length != blockWidth * blockHeight)
				throw new ArgumentException("SetPixels needs exactly blockWidth*blockHeight colors");
			var dst = Pixels;
			for(int row = 0; row < blockHeight; row++)
				Array.Copy(colors, row * blockWidth, dst, (y + row) * texWidth + x, blockWidth);
		}

		void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if(x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > texWidth || y + blockHeight > texHeight)
				throw new ArgumentException("Texture2D pixel block out of range");
		}

		/// <summary>Would upload to the GPU; the pixel array already is the texture here.</summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>
		/// Reads from the active render target. Nothing is rendered in this build, so the screen holds no image: the
		/// area read is left as it was.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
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
