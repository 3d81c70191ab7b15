// Stand-in for UnityEngine.Random (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed = Environment.TickCount;
		static System.Random s_random = new System.Random(s_seed);

		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_random = new System.Random(value); }
		}

		// In [0, 1], both ends included.
		public static float value => (float)(s_random.Next(0x1000001) / (double)0x1000000);

		public static float Range(float _min, float _max) => _min + (_max - _min) * value;
		public static int Range(int _min, int _max) => _max <= _min ? _min : s_random.Next(_min, _max);

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					float sqr = p.sqrMagnitude;
					if (sqr > 1E-04f)
						return p / (float)Math.Sqrt(sqr);
				}
			}
		}

		// Uniformly distributed rotation (from three uniform numbers, Shoemake's method).
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_random.NextDouble(), u2 = s_random.NextDouble() * 2.0 * Math.PI, u3 = s_random.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
