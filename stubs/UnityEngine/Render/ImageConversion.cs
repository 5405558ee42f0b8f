// Stand-in for UnityEngine's ImageConversion (Texture2D encode/load extensions). EncodeToJPG really encodes the
// texture's pixels as a baseline JPEG (4:4:4, fixed-length Huffman codes declared in the file); LoadImage reads the
// size of a PNG or JPEG and resizes the texture to it, without decoding the pixels (nothing is drawn here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class ImageConversion
	{
		/// <summary>quality 1..100, as the usual JPEG quality scale.</summary>
		public static byte[] EncodeToJPG(this Texture2D tex, int quality)
		{
			if(tex == null) throw new ArgumentNullException(nameof(tex));
			return new JpegWriter(tex, Mathf.Clamp(quality, 1, 100)).Write();
		}

		/// <summary>Resizes the texture to the PNG's or JPEG's size; false (texture untouched) for other data.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if(tex == null) throw new ArgumentNullException(nameof(tex));
			int w, h;
			if(!ReadImageSize(data, out w, out h)) return false;
			tex.Resize(w, h);
			return true;
		}

		static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if(d == null) return false;
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if(d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			// JPEG: walk the marker segments to the first start-of-frame.
			if(d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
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
			}
			return false;
		}

		sealed class JpegWriter
		{
			// Base quantisation tables of the JPEG standard (Annex K), in row order, scaled by the quality.
			static readonly int[] LumaBase =
			{
				16, 11, 10, 16, 24, 40, 51, 61,
				12, 12, 14, 19, 26, 58, 60, 55,
				14, 13, 16, 24, 40, 57, 69, 56,
				14, 17, 22, 29, 51, 87, 80, 62,
				18, 22, 37, 56, 68, 109, 103, 77,
				24, 35, 55, 64, 81, 104, 113, 92,
				49, 64, 78, 87, 103, 121, 120, 101,
				72, 92, 95, 98, 112, 100, 103, 99
			};
			static readonly int[] ChromaBase =
			{
				17, 18, 24, 47, 99, 99, 99, 99,
				18, 21, 26, 66, 99, 99, 99, 99,
				24, 26, 56, 99, 99, 99, 99, 99,
				47, 66, 99, 99, 99, 99, 99, 99,
				99, 99, 99, 99, 99, 99, 99, 99,
				99, 99, 99, 99, 99, 99, 99, 99,
				99, 99, 99, 99, 99, 99, 99, 99,
				99, 99, 99, 99, 99, 99, 99, 99
			};

			static readonly int[] ZigZag = BuildZigZag();
			static readonly double[,] Cos = BuildCos();

			readonly Texture2D tex;
			readonly int[] qLuma = new int[64], qChroma = new int[64];
			readonly List<byte> output = new List<byte>();
			int bitBuffer, bitCount;

			// Huffman codes: DC categories 0..11 all get 4-bit codes, the 162 AC symbols all get 8-bit codes.
			// Canonical code order is the symbol order listed in the DHT segments.
			readonly byte[] acSymbols;
			readonly Dictionary<int, int> acCode = new Dictionary<int, int>();

			public JpegWriter(Texture2D tex, int quality)
			{
				this.tex = tex;
				int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
				for(int i = 0; i < 64; i++)
				{
					qLuma[i] = Mathf.Clamp((LumaBase[i] * scale + 50) / 100, 1, 255);
					qChroma[i] = Mathf.Clamp((ChromaBase[i] * scale + 50) / 100, 1, 255);
				}
				var symbols = new List<byte> { 0x00, 0xF0 };
				for(int run = 0; run < 16; run++)
					for(int size = 1; size <= 10; size++)
						symbols.Add((byte)((run << 4) | size));
				acSymbols = symbols.ToArray();
				for(int i = 0; i < acSymbols.Length; i++) acCode[acSymbols[i]] = i;
			}

			static int[] BuildZigZag()
			{
				var order = new int[64];
				int n = 0;
				for(int s = 0; s < 15; s++)
				{
					int lo = Math.Max(0, s - 7), hi = Math.Min(7, s);
					if((s & 1) == 1) for(int row = lo; row <= hi; row++) order[n++] = row * 8 + (s - row);
					else for(int row = hi; row >= lo; row--) order[n++] = row * 8 + (s - row);
				}
				return order;
			}

			static double[,] BuildCos()
			{
				var c = new double[8, 8];
				for(int x = 0; x < 8; x++)
					for(int u = 0; u < 8; u++)
						c[x, u] = Math.Cos((2 * x + 1) * u * Math.PI / 16.0);
				return c;
			}

			public byte[] Write()
			{
				int w = tex.width, h = tex.height;
				if(w <= 0 || h <= 0 || w > 65535 || h > 65535) throw new InvalidOperationException("EncodeToJPG: texture size " + w + "x" + h + " can't be encoded");
				var pixels = tex.GetPixels();

				Marker(0xD8);
				// JFIF header
				Segment(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
				// Quantisation tables 0 (luma) and 1 (chroma), in zigzag order.
				var dqt = new List<byte>();
				for(int t = 0; t < 2; t++)
				{
					dqt.Add((byte)t);
					var q = t == 0 ? qLuma : qChroma;
					for(int i = 0; i < 64; i++) dqt.Add((byte)q[ZigZag[i]]);
				}
				Segment(0xDB, dqt.ToArray());
				// Baseline frame: 8-bit, three components at full resolution.
				Segment(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
				// Huffman tables: DC 0 and AC 0, shared by all components.
				var dht = new List<byte> { 0x00 };
				for(int len = 1; len <= 16; len++) dht.Add((byte)(len == 4 ? 12 : 0));
				for(int i = 0; i < 12; i++) dht.Add((byte)i);
				dht.Add(0x10);
				for(int len = 1; len <= 16; len++) dht.Add((byte)(len == 8 ? acSymbols.Length : 0));
				dht.AddRange(acSymbols);
				Segment(0xC4, dht.ToArray());
				Segment(0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

				var y = new double[64];
				var cb = new double[64];
				var cr = new double[64];
				int predY = 0, predCb = 0, predCr = 0;
				for(int by = 0; by < h; by += 8)
				{
					for(int bx = 0; bx < w; bx += 8)
					{
						for(int j = 0; j < 8; j++)
						{
							// JPEG rows run top-down; texture rows run bottom-up. Edge pixels fill partial blocks.
							int row = h - 1 - Math.Min(by + j, h - 1);
							for(int i = 0; i < 8; i++)
							{
								Color c = pixels[row * w + Math.Min(bx + i, w - 1)];
								double r = Mathf.Clamp01(c.r) * 255.0, g = Mathf.Clamp01(c.g) * 255.0, b = Mathf.Clamp01(c.b) * 255.0;
								int k = j * 8 + i;
								y[k] = 0.299 * r + 0.587 * g + 0.114 * b - 128.0;
								cb[k] = -0.168736 * r - 0.331264 * g + 0.5 * b;
								cr[k] = 0.5 * r - 0.418688 * g - 0.081312 * b;
							}
						}
						predY = Block(y, qLuma, predY);
						predCb = Block(cb, qChroma, predCb);
						predCr = Block(cr, qChroma, predCr);
					}
				}
				// Pad the last byte with 1-bits.
				if(bitCount > 0) Bits((1 << (8 - bitCount)) - 1, 8 - bitCount);
				Marker(0xD9);
				return output.ToArray();
			}

			int Block(double[] samples, int[] q, int pred)
			{
				var coef = new int[64];
				for(int v = 0; v < 8; v++)
				{
					for(int u = 0; u < 8; u++)
					{
						double sum = 0;
						for(int yy = 0; yy < 8; yy++)
							for(int xx = 0; xx < 8; xx++)
								sum += samples[yy * 8 + xx] * Cos[xx, u] * Cos[yy, v];
						double cu = u == 0 ? Math.Sqrt(0.5) : 1.0, cv = v == 0 ? Math.Sqrt(0.5) : 1.0;
						double f = 0.25 * cu * cv * sum;
						coef[v * 8 + u] = (int)Math.Round(f / q[v * 8 + u]);
					}
				}

				int dc = coef[0];
				int diff = dc - pred;
				int cat = Category(diff);
				Bits(cat, 4);
				if(cat > 0) Bits(Amplitude(diff, cat), cat);

				int zeros = 0;
				for(int i = 1; i < 64; i++)
				{
					int a = coef[ZigZag[i]];
					if(a == 0) { zeros++; continue; }
					while(zeros > 15) { Bits(acCode[0xF0], 8); zeros -= 16; }
					int size = Math.Min(Category(a), 10);
					a = Math.Clamp(a, -1023, 1023);
					Bits(acCode[(zeros << 4) | size], 8);
					Bits(Amplitude(a, size), size);
					zeros = 0;
				}
				if(zeros > 0) Bits(acCode[0x00], 8);
				return dc;
			}

			static int Category(int v)
			{
				v = Math.Abs(v);
				int n = 0;
				while(v > 0) { n++; v >>= 1; }
				return n;
			}

			// Negative values are sent as the low bits of value - 1.
			static int Amplitude(int v, int size)
			{
				return v >= 0 ? v : (v - 1) & ((1 << size) - 1);
			}

			void Bits(int value, int count)
			{
				for(int i = count - 1; i >= 0; i--)
				{
					bitBuffer = (bitBuffer << 1) | ((value >> i) & 1);
					bitCount++;
					if(bitCount == 8)
					{
						output.Add((byte)bitBuffer);
						if(bitBuffer == 0xFF) output.Add(0);
						bitBuffer = 0;
						bitCount = 0;
					}
				}
			}

			void Marker(int code)
			{
				output.Add(0xFF);
				output.Add((byte)code);
			}

			void Segment(int code, byte[] body)
			{
				Marker(code);
				int len = body.Length + 2;
				output.Add((byte)(len >> 8));
				output.Add((byte)len);
				output.AddRange(body);
			}
		}
	}
}
