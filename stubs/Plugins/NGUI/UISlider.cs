// Stand-in for NGUI 2.x UISlider (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float m_value = 1f;

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public Vector2 fullSize = Vector2.zero;

	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp(value, 0f, 1f);
			if (v == m_value) return;
			m_value = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}
