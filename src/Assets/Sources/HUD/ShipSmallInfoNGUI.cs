/*
 * Fills a small ship stats panel from a ShipOverview. Awake looks up five stat labels and three
 * damage-type icons under this object's transform. Start casts the inherited part holder to
 * ShipOverview, which InitBaseInfo and InitWeaponInfo rely on. InitPart runs both only when the
 * holder has info, writing stats from row 0 of the overview's current mode stats and then the
 * weapon damage-type icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShipSmallInfoNGUI : PartSmallInfoNGUI
{
	protected ShipOverview m_overview;
	protected UILabel m_shieldText;
	protected UILabel m_energyText;
	protected UILabel m_resistText;
	protected UILabel m_speedText;
	protected UILabel m_handlingText;
	
	/// <summary>
	/// Damage types already given an icon during this refresh; its count is also the index of the
	/// next free icon.
	/// </summary>
	protected List<int> m_weaponsDamageTypes = new List<int>();
	
	protected override void Awake()
	{
		BaseAwake();
		m_shieldText = transform.Find("StatsText/Shield").GetComponent<UILabel>();
		m_energyText = transform.Find("StatsText/Energy").GetComponent<UILabel>();
		m_resistText = transform.Find("StatsText/Resists").GetComponent<UILabel>();
		m_speedText = transform.Find("StatsText/Speed").GetComponent<UILabel>();
		m_handlingText = transform.Find("StatsText/Handling").GetComponent<UILabel>();
		
		// Init D-Type icons
		m_dTypeIcons = new DTypeIcon[3];
		m_dTypeIcons[0] = transform.Find("DTypeIcon1").GetComponent<DTypeIcon>();
		m_dTypeIcons[1] = transform.Find("DTypeIcon2").GetComponent<DTypeIcon>();
		m_dTypeIcons[2] = transform.Find("DTypeIcon3").GetComponent<DTypeIcon>();
	}
	
	void Start()
	{
		base.Start();
		m_overview = (ShipOverview)m_partHolder;
	}
	
	protected override void InitPart ()
	{
        if (m_partHolder.Info != null)
        {
		    InitBaseInfo();
		    InitWeaponInfo();
        }
	}
	
	protected virtual void InitBaseInfo()
	{
		// Stat columns 6, 8, 20 and 18 feed shield, energy, speed and handling, each prefixed by
		// the STATS_COLOR entry that IsStatBetter selects; the resist text gets no color prefix.
		m_shieldText.text = m_partHolder.STATS_COLOR[m_overview.IsStatBetter(0, m_overview.CurrentDisplayedMode, 6)] + ((int)m_overview.CurrentModeStats[0][6]).ToString();
		m_energyText.text = m_partHolder.STATS_COLOR[m_overview.IsStatBetter(0, m_overview.CurrentDisplayedMode, 8)] + ((int)m_overview.CurrentModeStats[0][8]).ToString();
		m_speedText.text = m_partHolder.STATS_COLOR[m_overview.IsStatBetter(0, m_overview.CurrentDisplayedMode, 20)] + ((int)m_overview.CurrentModeStats[0][20]).ToString();
		m_resistText.text = ((int)CalculateResistanceAvg()).ToString();
		m_handlingText.text = m_partHolder.STATS_COLOR[m_overview.IsStatBetter(0, m_overview.CurrentDisplayedMode, 18)] + ((int)m_overview.CurrentModeStats[0][18]).ToString();
	}
	
	protected virtual void InitWeaponInfo()
	{
		m_weaponsDamageTypes.Clear();
		
		PartInfo partInfo = null;
		ShipInfo.PartID_Mark partIDMark = m_overview.GetEquipedPart((int)Part.PartTypeIDs.MAIN_WEAPON);
		if (partIDMark.ID != 0)
		{
			partInfo = StatsManager.GetPart(partIDMark.ID);
			// Mark is 1-based, so Mark-1 selects the column; an equipped main weapon always takes
			// icon 0.
			m_weaponsDamageTypes.Add(partInfo.BinaryDamageTypes[m_overview.CurrentDisplayedMode][partIDMark.Mark-1]);
			InitDTypesIcon(partInfo, partIDMark.Mark-1, m_overview.CurrentDisplayedMode, 0);
		}
		else
		{
			m_dTypeIcons[0].gameObject.SetActive(false);
		}
		
		bool isNotInclude = true;
		for (int i = 0; i < 2; ++i)
		{
			isNotInclude = true;
			
			partIDMark = m_overview.GetEquipedPart((int)Part.PartTypeIDs.WING_WEAPON1 + i);
			if (partIDMark.ID != 0)
			{
				partInfo = StatsManager.GetPart(partIDMark.ID);
				// A wing weapon whose damage type is already listed gets no icon. Example: main
				// type 4 with wings 4 and 2 gives icons 0 and 1, and icon 2 is hidden below.
				isNotInclude = isNotInclude && !m_weaponsDamageTypes.Contains(partInfo.BinaryDamageTypes[m_overview.CurrentDisplayedMode][partIDMark.Mark-1]);
				
				if(isNotInclude)
				{
					InitDTypesIcon(partInfo, partIDMark.Mark-1, m_overview.CurrentDisplayedMode, m_weaponsDamageTypes.Count);
					m_weaponsDamageTypes.Add(partInfo.BinaryDamageTypes[m_overview.CurrentDisplayedMode][partIDMark.Mark-1]);
				}
			}
		}
		
		// Hides every icon after the last one filled, including all three when nothing is
		// equipped.
		for (int i = m_weaponsDamageTypes.Count; i < m_dTypeIcons.Length; ++i)
		{
			m_dTypeIcons[i].gameObject.SetActive(false);
		}
	}
	
	protected float CalculateResistanceAvg()
	{
		float resistP = 0f;
		for (int i = (int)Stats.StatName.PerforationResistance; i <= (int)Stats.StatName.ComboResistance; ++i)
		{
			resistP += m_overview.CurrentModeStats[0][i];
		}
		// Sums the stats from PerforationResistance to ComboResistance inclusive, then divides by
		// a fixed 7; a total of 140 gives 20.
		resistP /= 7;
		
		return resistP;
	}
}
