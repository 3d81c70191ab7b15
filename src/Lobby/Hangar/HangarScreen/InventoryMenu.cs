/*
 * Keeps one part-type tab active: Awake numbers the tab buttons by array position and selects the
 * first, and UpdateDisplay marks the matching tab selected and sticky, shows its part list and
 * header, and hides the others.
 */
using UnityEngine;

public class InventoryMenu : MonoBehaviour
{
	public RadioButtonList[] PartTypeButtons;

	public TextMesh Header;

	public DataDisplay TargetScreen;

	private void Awake()
	{
		for (int i = 0; i < PartTypeButtons.Length; i++)
		{
			PartTypeButtons[i].ButtonNumber = i;
		}
		TargetScreen.UpdateDisplay(14000);
		UpdateDisplay(0);
	}

	private void Update()
	{
	}

	public void UpdateDisplay(int _index)
	{
		for (int i = 0; i < PartTypeButtons.Length; i++)
		{
			bool isSelected = PartTypeButtons[i].ButtonNumber == _index;
			if (isSelected)
			{
				Header.text = PartTypeButtons[i].m_listName;
			}
			PartTypeButtons[i].Sticky = (PartTypeButtons[i].Selected = isSelected);
			PartTypeButtons[i].m_partList.gameObject.SetActive(isSelected);
		}
	}
}
