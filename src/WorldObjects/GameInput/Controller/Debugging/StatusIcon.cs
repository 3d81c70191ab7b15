/*
 * Fades an "Icon" child and a red "IconMany" overlay toward values that UpdateIcon pushes in.
 * Update clears the time after every frame, so UpdateIcon has to be called each frame to keep the
 * icons showing. StartIcon records the starting time, which must be nonzero because icon alpha is
 * computed from the fraction of it remaining.
 */
using UnityEngine;

public class StatusIcon : MonoBehaviour
{
	private Material m_iconMat;

	private Material m_manyMat;

	private float m_time;

	private float m_startTime;

	private float m_intensity;

	private void Start()
	{
		m_iconMat = base.transform.Find("Icon").renderer.material;
		m_manyMat = base.transform.Find("IconMany").renderer.material;
	}

	private void Update()
	{
		float targetAlpha = 0f;
		Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		color.a = m_iconMat.color.a;
		if (m_time > 0f)
		{
			// Example: 1.5 left of a 3 start gives a target of 0.75; with no time left the target
			// is 0. MoveTowards then moves alpha by at most 4 per second.
			targetAlpha = Mathf.Lerp(0.5f, 1f, m_time / m_startTime);
		}
		color.a = Mathf.MoveTowards(color.a, targetAlpha, 4f * Time.deltaTime);
		m_iconMat.color = color;
		color = Color.red;
		color.a = m_manyMat.color.a;
		targetAlpha = 0f;
		if (m_intensity > 0f && m_time > 0f)
		{
			// The overlay starts above an intensity of 10 and is full at 60; at 35 its target is
			// 0.5.
			targetAlpha = Mathf.Lerp(0f, 1f, (m_intensity - 10f) / 50f);
		}
		color = Color.red * Mathf.MoveTowards(color.a, targetAlpha, 2f * Time.deltaTime);
		m_manyMat.color = color;
		// Cleared each frame, so both icons fade out once UpdateIcon stops being called.
		m_time = 0f;
	}

	public void UpdateIcon(float _time, float _intensity)
	{
		m_time = _time;
		m_intensity = _intensity;
	}

	public void ChangeTexture(Texture2D _tex)
	{
		if (m_iconMat.mainTexture != _tex)
		{
			m_iconMat.mainTexture = _tex;
		}
	}

	public void StartIcon(float _time, float _intensity)
	{
		m_startTime = _time;
		UpdateIcon(_time, _intensity);
	}
}
