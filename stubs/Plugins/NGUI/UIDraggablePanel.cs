// Stand-in for NGUI 2.x UIDraggablePanel (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 m_startPosition;
	Vector4 m_startClip;

	void Awake()
	{
		m_startPosition = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) m_startClip = panel.clipRange;
	}

	// scrolls the content back to where it started: the panel's position and its clipping offset
	public void ResetPosition()
	{
		transform.localPosition = m_startPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return;
		Vector4 clip = panel.clipRange;
		clip.x = m_startClip.x;
		clip.y = m_startClip.y;
		panel.clipRange = clip;
	}
}
