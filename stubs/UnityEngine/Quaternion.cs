// Stand-in for UnityEngine.Quaternion (Unity 4 engine); not the real engine.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		// Degrees in 0..360; the rotation is Z first, then X, then Y (matrix Ry * Rx * Rz).
		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2f * (y * z - w * x);
				float ex, ey, ez;
				if (Math.Abs(m12) < 0.999999f)
				{
					ex = (float)Math.Asin(-m12);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(WrapDegrees(ex * Mathf.Rad2Deg), WrapDegrees(ey * Mathf.Rad2Deg), WrapDegrees(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float WrapDegrees(float _a)
		{
			_a = Mathf.Repeat(_a, 360f);
			return _a >= 360f ? 0f : _a;
		}

		public static Quaternion Euler(float _x, float _y, float _z)
		{
			return AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 _euler) => Euler(_euler.x, _euler.y, _euler.z);

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			float mag = _axis.magnitude;
			if (mag < 1E-06f)
				return identity;
			float half = _angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half) / mag;
			return new Quaternion(_axis.x * s, _axis.y * s, _axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
		{
			Vector3 a = _from.normalized, b = _to.normalized;
			float d = Vector3.Dot(a, b);
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up, a);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion LookRotation(Vector3 _forward) => LookRotation(_forward, Vector3.up);

		// Rotation whose +Z looks along _forward and whose +Y is as close as possible to _upwards.
		public static Quaternion LookRotation(Vector3 _forward, Vector3 _upwards)
		{
			Vector3 f = _forward.normalized;
			// A zero forward vector gives identity with no message here, while Unity also gives
			// identity but logs that the look rotation viewing vector is zero.
			if (f.sqrMagnitude < 0.5f)
				return identity;
			Vector3 r = Vector3.Cross(_upwards, f);
			if (r.sqrMagnitude < 1E-12f)
				return FromToRotation(Vector3.forward, f);
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are _x, _y, _z.
		static Quaternion FromBasis(Vector3 _x, Vector3 _y, Vector3 _z)
		{
			float trace = _x.x + _y.y + _z.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((_y.z - _z.y) / s, (_z.x - _x.z) / s, (_x.y - _y.x) / s, 0.25f * s);
			}
			else if (_x.x > _y.y && _x.x > _z.z)
			{
				float s = (float)Math.Sqrt(1f + _x.x - _y.y - _z.z) * 2f;
				q = new Quaternion(0.25f * s, (_y.x + _x.y) / s, (_z.x + _x.z) / s, (_y.z - _z.y) / s);
			}
			else if (_y.y > _z.z)
			{
				float s = (float)Math.Sqrt(1f + _y.y - _x.x - _z.z) * 2f;
				q = new Quaternion((_y.x + _x.y) / s, 0.25f * s, (_z.y + _y.z) / s, (_z.x - _x.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + _z.z - _x.x - _y.y) * 2f;
				q = new Quaternion((_z.x + _x.z) / s, (_z.y + _y.z) / s, 0.25f * s, (_x.y - _y.x) / s);
			}
			return Normalize(q);
		}

		internal static Quaternion Normalize(Quaternion _q)
		{
			float mag = (float)Math.Sqrt(Dot(_q, _q));
			return mag < Mathf.Epsilon ? identity : new Quaternion(_q.x / mag, _q.y / mag, _q.z / mag, _q.w / mag);
		}

		public static float Dot(Quaternion _a, Quaternion _b) => _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w;
		public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);

		public static float Angle(Quaternion _a, Quaternion _b)
		{
			float d = Math.Min(Math.Abs(Dot(_a, _b)), 1f);
			return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			float sign = Dot(_a, _b) < 0f ? -1f : 1f;
			float s = 1f - _t, u = _t * sign;
			return Normalize(new Quaternion(_a.x * s + _b.x * u, _a.y * s + _b.y * u, _a.z * s + _b.z * u, _a.w * s + _b.w * u));
		}

		static Quaternion SlerpUnclamped(Quaternion _a, Quaternion _b, float _t)
		{
			float d = Dot(_a, _b);
			if (d < 0f)
			{
				d = -d;
				_b = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w);
			}
			float s, u;
			if (d > 0.9995f)
			{
				s = 1f - _t;
				u = _t;
			}
			else
			{
				double theta = Math.Acos(d), sin = Math.Sin(theta);
				s = (float)(Math.Sin((1f - _t) * theta) / sin);
				u = (float)(Math.Sin(_t * theta) / sin);
			}
			return Normalize(new Quaternion(_a.x * s + _b.x * u, _a.y * s + _b.y * u, _a.z * s + _b.z * u, _a.w * s + _b.w * u));
		}

		public static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegreesDelta)
		{
			float angle = Angle(_from, _to);
			return angle == 0f ? _to : SlerpUnclamped(_from, _to, Math.Min(1f, _maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
				_a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Vector3 u = new Vector3(_q.x, _q.y, _q.z);
			Vector3 t = 2f * Vector3.Cross(u, _v);
			return _v + _q.w * t + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion _a, Quaternion _b) => Dot(_a, _b) > 0.999999f;
		public static bool operator !=(Quaternion _a, Quaternion _b) => !(_a == _b);

		public override bool Equals(object _other) => _other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}
}
