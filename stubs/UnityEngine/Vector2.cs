// Stand-in for UnityEngine.Vector2 (Unity 4 engine); not the real engine.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float _x, float _y) { x = _x; y = _y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);
		public static Vector2 up => new Vector2(0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public float sqrMagnitude => x * x + y * y;
		public static float SqrMagnitude(Vector2 _v) => _v.sqrMagnitude;

		public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
		public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);
		public static Vector2 operator -(Vector2 _a) => new Vector2(-_a.x, -_a.y);
		public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);
		public static bool operator ==(Vector2 _a, Vector2 _b) => (_a - _b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector2 _a, Vector2 _b) => !(_a == _b);
		public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);
		public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0f);

		public override bool Equals(object _other) => _other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
		/// <summary>
		/// HashCode.Combine is seeded per process, so this hash changes between runs, unlike
		/// Unity's, which combines the fields' own hashes and stays fixed.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
	}
}
