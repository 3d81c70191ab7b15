// Stand-in for UnityEngine.Mathf (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float math helpers, each an inline comparison or a cast System.Math call.
	/// </summary>
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float _f) => Math.Abs(_f);
		public static int Abs(int _i) => Math.Abs(_i);
		public static float Sqrt(float _f) => (float)Math.Sqrt(_f);
		public static float Pow(float _f, float _p) => (float)Math.Pow(_f, _p);
		public static float Sign(float _f) => _f >= 0f ? 1f : -1f;
		public static float Ceil(float _f) => (float)Math.Ceiling(_f);
		public static int CeilToInt(float _f) => (int)Math.Ceiling(_f);
		public static float Floor(float _f) => (float)Math.Floor(_f);
		public static float Round(float _f) => (float)Math.Round(_f);
		public static float Min(float _a, float _b) => _a < _b ? _a : _b;
		public static float Max(float _a, float _b) => _a > _b ? _a : _b;
		public static int Max(int _a, int _b) => _a > _b ? _a : _b;
		public static float Clamp(float _v, float _min, float _max) => _v < _min ? _min : _v > _max ? _max : _v;
		public static int Clamp(int _v, int _min, int _max) => _v < _min ? _min : _v > _max ? _max : _v;
		public static float Clamp01(float _v) => _v < 0f ? 0f : _v > 1f ? 1f : _v;
		public static float Lerp(float _a, float _b, float _t) => _a + (_b - _a) * Clamp01(_t);
		public static float InverseLerp(float _a, float _b, float _v) => _a != _b ? Clamp01((_v - _a) / (_b - _a)) : 0f;
		/// <summary>
		/// Unity clamps this result to 0..length; this stub does not, so rounding can leave it just
		/// outside.
		/// </summary>
		public static float Repeat(float _t, float _length) => _t - Floor(_t / _length) * _length;

		public static float MoveTowards(float _current, float _target, float _maxDelta)
		{
			return Math.Abs(_target - _current) <= _maxDelta ? _target : _current + Sign(_target - _current) * _maxDelta;
		}
	}
}
