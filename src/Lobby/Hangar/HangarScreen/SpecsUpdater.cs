using System;
using UnityEngine;

//==============================================================
// Attached : part buttons of a PartList (with their Button)
// Description : When activated, shows part Id on the specs screen of the PartList above it
//==============================================================
public class SpecsUpdater : ButtonReaction
{
	public int Id;

	private PartList m_partList;

	protected void Start()
	{
		base.Start();

		for (Transform parent = transform.parent; parent != null && m_partList == null; parent = parent.parent)
			m_partList = parent.GetComponent<PartList>();
	}

	protected override void Activated(object _sender, EventArgs _e)
	{
		base.Activated(_sender, _e);

		m_partList.LastDisplayed = Id;
		m_partList.SpecsScreen.UpdateDisplay(Id);
	}
}
