// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float _time, float _value) { time = _time; value = _value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float _time, float _value, float _inTangent, float _outTangent) { time = _time; value = _value; inTangent = _inTangent; outTangent = _outTangent; }
	}

	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] _keys) { keys = _keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		// Clamped outside the keys; cubic Hermite between two keys from the first's out-tangent and the second's in-tangent
		// (an infinite tangent holds the first key's value, a stepped key).
		public float Evaluate(float _time)
		{
			int n = m_keys.Length;
			if (n == 0)
				return 0f;
			if (_time <= m_keys[0].time)
				return m_keys[0].value;
			if (_time >= m_keys[n - 1].time)
				return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < _time)
				i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (_time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}
	}
}
