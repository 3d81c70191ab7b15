// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity 4 engine); not the real engine.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color _color, float _time) { color = _color; time = _time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float _alpha, float _time) { alpha = _alpha; time = _time; }
	}

	[System.Serializable] // serialized in a script's fields, as Unity does
	public class Gradient
	{
		/// <summary>
		/// These are public array fields, so editing an element changes the gradient. Unity's
		/// colorKeys and alphaKeys return copies.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] _colorKeys, GradientAlphaKey[] _alphaKeys)
		{
			colorKeys = _colorKeys;
			alphaKeys = _alphaKeys;
		}

		// Linear blend between the keys around _time (keys in time order), held flat outside them.
		public Color Evaluate(float _time)
		{
			Color c = Color.white;
			int n = colorKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && colorKeys[i].time < _time)
					i++;
				if (i == 0)
					c = colorKeys[0].color;
				else if (i == n)
					c = colorKeys[n - 1].color;
				else
				{
					GradientColorKey k0 = colorKeys[i - 1], k1 = colorKeys[i];
					c = Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, _time));
				}
			}
			float alpha = 1f;
			n = alphaKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && alphaKeys[i].time < _time)
					i++;
				if (i == 0)
					alpha = alphaKeys[0].alpha;
				else if (i == n)
					alpha = alphaKeys[n - 1].alpha;
				else
				{
					GradientAlphaKey k0 = alphaKeys[i - 1], k1 = alphaKeys[i];
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, _time));
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
