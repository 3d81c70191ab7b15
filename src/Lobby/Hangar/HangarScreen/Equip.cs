/*
 * Hangar button that equips or unequips the hangar's selected part. The hangar sets the button's
 * label and mode through SetEquip, and clicks are ignored while no part is selected (-1).
 */
using UnityEngine;

public class Equip : UIButtonClickEvent
{
	public Hangar OwnerHangar;

	private bool m_alreadyEquiped;

	private void Start()
	{
		// Registers with the hangar before base setup runs.
		OwnerHangar.SetEquipButton(this);
		base.Start();
	}

	public void SetEquip(bool _alreadyEquip)
	{
		m_button.isEnabled = true;
		if (_alreadyEquip)
		{
			Text = "Unequip";
		}
		else
		{
			Text = "Equip";
		}
		m_alreadyEquiped = _alreadyEquip;
	}

	public void Press()
	{
		OnClick();
	}

	protected override void OnClick()
	{
		if (OwnerHangar.SelectedPartID != -1)
		{
			if (!m_alreadyEquiped)
			{
				OwnerHangar.EquipPart();
			}
			else
			{
				OwnerHangar.UnequipPart();
			}
		}
	}
}
