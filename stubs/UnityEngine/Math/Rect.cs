// Stand-in for UnityEngine's Rect and RectOffset (engine maths): 2D rectangles by position and size, and edge paddings.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }

		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set
			{
				m_XMin = value.x - m_Width / 2f;
				m_YMin = value.y - m_Height / 2f;
			}
		}

		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

		// Moving a min edge keeps the opposite edge where it was.
		public float xMin
		{
			get { return Math.Min(m_XMin, m_XMin + m_Width); }
			set
			{
				float oldxmax = xMax;
				m_XMin = value;
				m_Width = oldxmax - m_XMin;
			}
		}
		public float yMin
		{
			get { return Math.Min(m_YMin, m_YMin + m_Height); }
			set
			{
				float oldymax = yMax;
				m_YMin = value;
				m_Height = oldymax - m_YMin;
			}
		}
		public float xMax
		{
			get { return Math.Max(m_XMin, m_XMin + m_Width); }
			set { m_Width = value - m_XMin; }
		}
		public float yMax
		{
			get { return Math.Max(m_YMin, m_YMin + m_Height); }
			set { m_Height = value - m_YMin; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.m_XMin == rhs.m_XMin && lhs.m_YMin == rhs.m_YMin && lhs.m_Width == rhs.m_Width && lhs.m_Height == rhs.m_Height;
		}
		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Rect r && Equals(r); }
		public bool Equals(Rect other) { return this == other; }
		public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + m_XMin.ToString("F2", c) + ", y:" + m_YMin.ToString("F2", c) + ", width:" + m_Width.ToString("F2", c) + ", height:" + m_Height.ToString("F2", c) + ")";
		}
	}

	[Serializable]
	public class RectOffset
	{
		/// <summary>
		/// These are plain fields here, so they can be passed by ref or found as fields by
		/// reflection; in Unity, left, right, top and bottom are properties backed by native
		/// memory.
		/// </summary>
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
	}
}
