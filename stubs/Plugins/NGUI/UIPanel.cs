// Stand-in for NGUI 2.x UIPanel (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float m_alpha = 1f;

	public Vector4 clipRange;

	public float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp(value, 0f, 1f); }
	}
}
