// Stand-in for UnityEngine.Vector3 (Unity 4 engine); not the real engine.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public const float kEpsilon = 1E-05f;
		public float x, y, z;

		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public Vector3(float _x, float _y) { x = _x; y = _y; z = 0f; }

		public float this[int _i]
		{
			get { return _i == 0 ? x : _i == 1 ? y : _i == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
			set { if (_i == 0) x = value; else if (_i == 1) y = value; else if (_i == 2) z = value; else throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => Normalize(this);
		public void Normalize() { this = Normalize(this); }

		public static float Magnitude(Vector3 _v) => _v.magnitude;
		public static float SqrMagnitude(Vector3 _v) => _v.sqrMagnitude;
		public static Vector3 Normalize(Vector3 _v)
		{
			float mag = _v.magnitude;
			return mag > kEpsilon ? _v / mag : zero;
		}
		public static float Dot(Vector3 _a, Vector3 _b) => _a.x * _b.x + _a.y * _b.y + _a.z * _b.z;
		public static Vector3 Cross(Vector3 _a, Vector3 _b) => new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);
		public static float Distance(Vector3 _a, Vector3 _b) => (_a - _b).magnitude;
		public static Vector3 Scale(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);

		public static float Angle(Vector3 _from, Vector3 _to)
		{
			float denom = (float)Math.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
			if (denom < 1E-15f)
				return 0f;
			return (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / denom, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
		}

		public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDistanceDelta)
		{
			Vector3 diff = _target - _current;
			float dist = diff.magnitude;
			if (dist <= _maxDistanceDelta || dist == 0f)
				return _target;
			return _current + diff / dist * _maxDistanceDelta;
		}

		public static Vector3 Project(Vector3 _v, Vector3 _onNormal)
		{
			float sqr = Dot(_onNormal, _onNormal);
			return sqr < Mathf.Epsilon ? zero : _onNormal * (Dot(_v, _onNormal) / sqr);
		}

		public static Vector3 ClampMagnitude(Vector3 _v, float _maxLength)
		{
			return _v.sqrMagnitude > _maxLength * _maxLength ? _v.normalized * _maxLength : _v;
		}

		// Turns the direction of _current toward _target by at most _maxRadiansDelta, and its length by at most _maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 _current, Vector3 _target, float _maxRadiansDelta, float _maxMagnitudeDelta)
		{
			float curMag = _current.magnitude, tgtMag = _target.magnitude;
			if (curMag < kEpsilon || tgtMag < kEpsilon)
				return MoveTowards(_current, _target, _maxMagnitudeDelta);
			Vector3 from = _current / curMag, to = _target / tgtMag;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(from, to), -1f, 1f));
			float newMag = Mathf.MoveTowards(curMag, tgtMag, _maxMagnitudeDelta);
			if (angle < kEpsilon)
				return from * newMag;
			float step = Math.Min(angle, _maxRadiansDelta);
			Vector3 axis = Cross(from, to);
			if (axis.sqrMagnitude < 1E-12f)
			{
				axis = Cross(from, Math.Abs(from.x) < 0.9f ? right : up);
			}
			Vector3 ortho = Cross(axis.normalized, from);
			Vector3 dir = from * (float)Math.Cos(step) + ortho * (float)Math.Sin(step);
			return dir.normalized * newMag;
		}

		public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime, float _maxSpeed)
		{
			return SmoothDamp(_current, _target, ref _velocity, _smoothTime, _maxSpeed, Time.deltaTime);
		}

		// Critically damped spring toward _target (response time _smoothTime), speed limited to _maxSpeed, never overshooting.
		public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
		{
			_smoothTime = Math.Max(0.0001f, _smoothTime);
			float omega = 2f / _smoothTime;
			float k = omega * _deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			Vector3 goal = _target;
			Vector3 change = ClampMagnitude(_current - _target, _maxSpeed * _smoothTime);
			_target = _current - change;
			Vector3 temp = (_velocity + omega * change) * _deltaTime;
			_velocity = (_velocity - omega * temp) * decay;
			Vector3 result = _target + (change + temp) * decay;
			if (Dot(goal - _current, result - goal) > 0f)
			{
				result = goal;
				_velocity = zero;
			}
			return result;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
		public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
		public static Vector3 operator -(Vector3 _a) => new Vector3(-_a.x, -_a.y, -_a.z);
		public static Vector3 operator *(Vector3 _a, float _d) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);
		public static Vector3 operator *(float _d, Vector3 _a) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);
		public static Vector3 operator /(Vector3 _a, float _d) => new Vector3(_a.x / _d, _a.y / _d, _a.z / _d);
		public static bool operator ==(Vector3 _a, Vector3 _b) => (_a - _b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 _a, Vector3 _b) => !(_a == _b);

		public override bool Equals(object _other) => _other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		/// <summary>
		/// HashCode.Combine is seeded per process, so this hash changes between runs, unlike
		/// Unity's, which combines the fields' own hashes and stays fixed.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}
}
