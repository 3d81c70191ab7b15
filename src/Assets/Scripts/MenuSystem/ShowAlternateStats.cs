using UnityEngine;

//==============================================================
// Attached : "AltStatsButton" of the hangar (enabled for the species with alternate stats)
// Description : Switches the hangar displays to the alternate stats when clicked
//==============================================================
public class ShowAlternateStats : UIButtonClickEvent
{
	protected override void OnClick()
	{
		if (isEnabled)
			Global.HangarMenu.ShowAlternateStats();
	}
}
