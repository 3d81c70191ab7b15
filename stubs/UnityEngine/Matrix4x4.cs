// Stand-in for UnityEngine.Matrix4x4 (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public float this[int _row, int _column]
		{
			get
			{
				switch (_row * 4 + _column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (_row * 4 + _column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s)
		{
			Vector3 cx = _q * Vector3.right * _s.x, cy = _q * Vector3.up * _s.y, cz = _q * Vector3.forward * _s.z;
			return new Matrix4x4
			{
				m00 = cx.x, m01 = cy.x, m02 = cz.x, m03 = _pos.x,
				m10 = cx.y, m11 = cy.y, m12 = cz.y, m13 = _pos.y,
				m20 = cx.z, m21 = cy.z, m22 = cz.z, m23 = _pos.z,
				m33 = 1f
			};
		}

		public Vector3 MultiplyPoint(Vector3 _p)
		{
			Vector3 v = MultiplyPoint3x4(_p);
			float w = m30 * _p.x + m31 * _p.y + m32 * _p.z + m33;
			return v / w;
		}

		public Vector3 MultiplyPoint3x4(Vector3 _p)
		{
			return new Vector3(m00 * _p.x + m01 * _p.y + m02 * _p.z + m03, m10 * _p.x + m11 * _p.y + m12 * _p.z + m13, m20 * _p.x + m21 * _p.y + m22 * _p.z + m23);
		}

		public static Matrix4x4 operator *(Matrix4x4 _a, Matrix4x4 _b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = _a[r, 0] * _b[0, c] + _a[r, 1] * _b[1, c] + _a[r, 2] * _b[2, c] + _a[r, 3] * _b[3, c];
			return m;
		}
	}
}
