// Stand-in for NGUI 2.x UICheckbox (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	bool m_checked;

	public UISprite checkSprite;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	public bool isChecked
	{
		get { return m_checked; }
		set
		{
			if (m_checked == value) return;
			m_checked = value;
			// Alpha changes at once here; NGUI tweens it unless instantTween is set.
			if (checkSprite != null) checkSprite.alpha = value ? 1f : 0f;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
