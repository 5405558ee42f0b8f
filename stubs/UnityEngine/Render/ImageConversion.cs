// Stand-in for UnityEngine's ImageConversion (Texture2D encode/load extensions). Nothing is drawn here, so no pixels
// are encoded: EncodeToJPG writes the frame header of a JPEG, which holds the texture's size, and LoadImage reads a
// JPEG's size back and resizes the texture to it.
using System;

namespace UnityEngine
{
	public static class ImageConversion
	{
		/// <summary>The start, frame header (SOF0, one component) and end markers of a JPEG of the texture's size.</summary>
		public static byte[] EncodeToJPG(this Texture2D tex, int quality)
		{
			if(tex == null) throw new ArgumentNullException(nameof(tex));
			int w = tex.width, h = tex.height;
			return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0, 0xFF, 0xD9 };
		}

		/// <summary>Resizes the texture to the JPEG's size; false (texture untouched) for other data.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if(tex == null) throw new ArgumentNullException(nameof(tex));
			int w, h;
			if(!ReadJpegSize(data, out w, out h)) return false;
			tex.Resize(w, h);
			return true;
		}

		// Walks the marker segments to the first start-of-frame.
		static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if(d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while(i + 9 < d.Length)
			{
				if(d[i] != 0xFF) return false;
				int marker = d[i + 1];
				if(marker == 0xFF) { i++; continue; }
				int len = (d[i + 2] << 8) | d[i + 3];
				bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if(sof)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}
}
