// Stand-in for UnityEngine's Matrix4x4 (engine maths): column-major 4x4 transform matrices (TRS, inverse, point and vector products).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		// mRC: row R, column C.
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index, as Unity's.
		public float this[int index]
		{
			get
			{
				switch(index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch(index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Quaternion n = Quaternion.Normalize(q);
			Vector3 cx = n * new Vector3(s.x, 0f, 0f);
			Vector3 cy = n * new Vector3(0f, s.y, 0f);
			Vector3 cz = n * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
			m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
			m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 r = new Matrix4x4();
				for(int i = 0; i < 4; i++)
					for(int j = 0; j < 4; j++)
						r[i, j] = this[j, i];
				return r;
			}
		}

		public Matrix4x4 inverse { get { return Inverse(this); } }

		// General inverse by cofactors; a singular matrix gives the zero matrix, as Unity's does.
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			double a00 = m.m00, a01 = m.m01, a02 = m.m02, a03 = m.m03;
			double a10 = m.m10, a11 = m.m11, a12 = m.m12, a13 = m.m13;
			double a20 = m.m20, a21 = m.m21, a22 = m.m22, a23 = m.m23;
			double a30 = m.m30, a31 = m.m31, a32 = m.m32, a33 = m.m33;

			double b00 = a00 * a11 - a01 * a10;
			double b01 = a00 * a12 - a02 * a10;
			double b02 = a00 * a13 - a03 * a10;
			double b03 = a01 * a12 - a02 * a11;
			double b04 = a01 * a13 - a03 * a11;
			double b05 = a02 * a13 - a03 * a12;
			double b06 = a20 * a31 - a21 * a30;
			double b07 = a20 * a32 - a22 * a30;
			double b08 = a20 * a33 - a23 * a30;
			double b09 = a21 * a32 - a22 * a31;
			double b10 = a21 * a33 - a23 * a31;
			double b11 = a22 * a33 - a23 * a32;

			double det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
			if(Math.Abs(det) < 1e-30) return zero;
			double inv = 1.0 / det;

			Matrix4x4 r = new Matrix4x4();
			r.m00 = (float)((a11 * b11 - a12 * b10 + a13 * b09) * inv);
			r.m01 = (float)((-a01 * b11 + a02 * b10 - a03 * b09) * inv);
			r.m02 = (float)((a31 * b05 - a32 * b04 + a33 * b03) * inv);
			r.m03 = (float)((-a21 * b05 + a22 * b04 - a23 * b03) * inv);
			r.m10 = (float)((-a10 * b11 + a12 * b08 - a13 * b07) * inv);
			r.m11 = (float)((a00 * b11 - a02 * b08 + a03 * b07) * inv);
			r.m12 = (float)((-a30 * b05 + a32 * b02 - a33 * b01) * inv);
			r.m13 = (float)((a20 * b05 - a22 * b02 + a23 * b01) * inv);
			r.m20 = (float)((a10 * b10 - a11 * b08 + a13 * b06) * inv);
			r.m21 = (float)((-a00 * b10 + a01 * b08 - a03 * b06) * inv);
			r.m22 = (float)((a30 * b04 - a31 * b02 + a33 * b00) * inv);
			r.m23 = (float)((-a20 * b04 + a21 * b02 - a23 * b00) * inv);
			r.m30 = (float)((-a10 * b09 + a11 * b07 - a12 * b06) * inv);
			r.m31 = (float)((a00 * b09 - a01 * b07 + a02 * b06) * inv);
			r.m32 = (float)((-a30 * b03 + a31 * b01 - a32 * b00) * inv);
			r.m33 = (float)((a20 * b03 - a21 * b01 + a22 * b00) * inv);
			return r;
		}

		// Affine transform of a point (ignores the bottom row).
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		// Transforms a direction (no translation).
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for(int row = 0; row < 4; row++)
			{
				for(int col = 0; col < 4; col++)
				{
					r[row, col] = a[row, 0] * b[0, col] + a[row, 1] * b[1, col] + a[row, 2] * b[2, col] + a[row, 3] * b[3, col];
				}
			}
			return r;
		}

		public override bool Equals(object other) { return other is Matrix4x4 m && Equals(m); }
		public bool Equals(Matrix4x4 other)
		{
			for(int i = 0; i < 16; i++)
				if(this[i] != other[i]) return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Hash values here differ from Unity's, which combines the hashes of the four columns
			// with shifts, so a hash stored from the engine won't match one computed here.
			int h = 17;
			for(int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode();
			return h;
		}

		public override string ToString() { return ToString("F5"); }
		public string ToString(string format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			string s = "";
			for(int row = 0; row < 4; row++)
			{
				s += this[row, 0].ToString(format, c) + "\t" + this[row, 1].ToString(format, c) + "\t"
					+ this[row, 2].ToString(format, c) + "\t" + this[row, 3].ToString(format, c) + "\n";
			}
			return s;
		}
	}
}
