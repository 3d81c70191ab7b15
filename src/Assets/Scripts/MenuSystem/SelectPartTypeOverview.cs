using UnityEngine;

//==============================================================
// Attached : part type elements of the hangar part overview ("Elements/NN...")
// Description : Shows the name of the part equipped for its part type and selects that part type when clicked
//==============================================================
public class SelectPartTypeOverview : UIButtonClickEvent
{
	public void SetPartName(string _partName)
	{
		Text = _partName;
	}

	// Same index as the Hangar reads from the name
	protected override void OnClick()
	{
		Global.HangarMenu.ChangeSelectedPartType(int.Parse(name.Substring(0, 2)) - 1);
	}
}
