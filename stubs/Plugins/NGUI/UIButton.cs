// Stand-in for NGUI 2.x UIButton (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIButton : UIButtonColor
{
	bool m_isEnabled = true;

	// NGUI keeps the enabled state in the button's collider (no collider: the stand-in keeps it itself)
	public bool isEnabled
	{
		get { Collider c = collider; return c != null ? c.enabled : m_isEnabled; }
		set
		{
			m_isEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
		}
	}
}
