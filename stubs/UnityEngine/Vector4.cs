// Stand-in for UnityEngine.Vector4 (Unity 4 engine); not the real engine.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Vector4 zero => new Vector4(0f, 0f, 0f, 0f);

		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public float sqrMagnitude => x * x + y * y + z * z + w * w;

		public static Vector4 MoveTowards(Vector4 _current, Vector4 _target, float _maxDistanceDelta)
		{
			Vector4 diff = _target - _current;
			float dist = diff.magnitude;
			if (dist <= _maxDistanceDelta || dist == 0f)
				return _target;
			return _current + diff * (_maxDistanceDelta / dist);
		}

		public static Vector4 operator +(Vector4 _a, Vector4 _b) => new Vector4(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z, _a.w + _b.w);
		public static Vector4 operator -(Vector4 _a, Vector4 _b) => new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w);
		public static Vector4 operator *(Vector4 _a, float _d) => new Vector4(_a.x * _d, _a.y * _d, _a.z * _d, _a.w * _d);
		public static bool operator ==(Vector4 _a, Vector4 _b) => (_a - _b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector4 _a, Vector4 _b) => !(_a == _b);
		public static implicit operator Vector4(Vector3 _v) => new Vector4(_v.x, _v.y, _v.z, 0f);

		public override bool Equals(object _other) => _other is Vector4 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w);
		/// <summary>
		/// HashCode.Combine is seeded per process, so this hash changes between runs, unlike
		/// Unity's, which combines the fields' own hashes and stays fixed.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}
}
