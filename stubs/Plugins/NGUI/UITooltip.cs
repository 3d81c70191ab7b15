// Stand-in for NGUI 2.x UITooltip (Tasharen Entertainment) with the game's patched members; not the real NGUI.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	public UILabel text;

	protected virtual void Awake()
	{
		SetAlpha(0f);
	}

	protected virtual void OnDestroy()
	{
		text = null;
	}

	// patched member of the game's NGUI copy: shows the text (hides the tooltip when empty)
	public void ShowToolTip(string _tooltipText)
	{
		bool show = !string.IsNullOrEmpty(_tooltipText);
		if (show && text != null) text.text = _tooltipText;
		SetAlpha(show ? 1f : 0f);
	}

	void SetAlpha(float _alpha)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) widget.alpha = _alpha;
	}
}
