// Stand-in for NGUI 2.x UITooltip (Tasharen Entertainment); not the real NGUI.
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

	void SetAlpha(float _alpha)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) widget.alpha = _alpha;
	}
}
