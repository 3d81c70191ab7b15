using UnityEngine;

//==============================================================
// Attached : "ExtraPane/DetailsButton" of a PartDetailedStats (an arrow, no label)
// Description : Opens or closes the detailed stats panel when clicked; the arrow points the way the panel will move
//==============================================================
public class PartDetailsButton : UIButtonClickEvent
{
	private PartDetailedStats m_detailedStats;

	private void Awake()
	{
		IsTextFreeButton = true;
		base.Awake();
		m_detailedStats = transform.parent.parent.GetComponent<PartDetailedStats>();
	}

	protected override void OnClick()
	{
		if (isEnabled)
			m_detailedStats.ButtonPressed();
	}

	public void Enabled(bool _enable)
	{
		isEnabled = _enable;
	}

	// Flipped while the panel is open
	public void UpdateArrowDirection()
	{
		Vector3 scale = transform.localScale;
		scale.x = m_detailedStats.Open ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;
	}
}
