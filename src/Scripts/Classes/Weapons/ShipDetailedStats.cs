/*
 * Builds a ship's detail panel from the holder's stat table for the displayed mark and mode. It
 * walks 21 stat slots and sends each one to the main text columns, a resistance label or a
 * targeting label. Each value is colored by whether the ship overview rates it better. Start gets
 * the ship overview by casting the holder, so InitPart relies on Start having run first.
 */
using UnityEngine;

public class ShipDetailedStats : PartDetailedStats
{
	private ShipOverview m_shipOverview;

	protected override void InitPart()
	{
		BaseInit();

		if(m_partHolder.Info != null)
		{
			if(Open)
			{
				m_defaultPanelVisual.gameObject.SetActive(true);
				m_weaponPanelVisual.gameObject.SetActive(false);
			}
			
			m_resistanceHolder.gameObject.SetActive(true);
			m_targetingHolder.gameObject.SetActive(true);

			float _statValue;
			int _from;

			// Slots 0–3 and 10–18 go to the text columns, 4–9 fill six resistance labels, and
			// 19–20 fill two targeting labels; for example, slot 7 writes m_resistances[3].
			for(int _index=0; _index<21; _index++)
			{
				_statValue = m_partHolder.DetailsStats[m_partHolder.CurrentDisplayedMark, _index, m_partHolder.CurrentDisplayedMode];
				// Maps the display slot to the stat id used for both comparison and formatting.
				_from = PartHolderInfo.DetailStatsOrder[_index];
			
				// Details Stats
				if(_index < 4 || (_index > 9 && _index < 19))
				{
					m_text.text += m_partHolder.DetailsText[_index] + "\n";
					m_stats.text += m_partHolder.STATS_COLOR[m_shipOverview.IsStatBetter(m_partHolder.CurrentDisplayedMark, 
					                                                                m_partHolder.CurrentDisplayedMode, _from)]
							+ ProcessStatDisplay(_from, _statValue) + "\n";
					
					// Both columns get the same padding so each label stays on the row of its
					// value.
					if(_index == 3)
					{
						m_text.text += "\n\n\n\n";
						m_stats.text += "\n\n\n\n";
					}
					else if(_index == 10)
					{
						m_text.text += "\n";
						m_stats.text += "\n";
					}
				}

				// Resistance
				else if(_index >=4 && _index <=9)
				{
					m_resistances[_index-4].text = m_partHolder.STATS_COLOR[m_shipOverview.IsStatBetter(m_partHolder.CurrentDisplayedMark, 
					                                                                   m_partHolder.CurrentDisplayedMode, _from)] +
							ProcessStatDisplay(_from, _statValue);
				}

				// Targeting
				else if(_index >= 19 && _index <= 20)
				{
					m_targeting[_index-19].text = m_partHolder.STATS_COLOR[m_shipOverview.IsStatBetter(m_partHolder.CurrentDisplayedMark, 
					                                                                   m_partHolder.CurrentDisplayedMode, _from)]
						+ ProcessStatDisplay(_from, _statValue);
				}
			}
		}

		HasExtra = true;
	}

	private void Start()
	{
		// Throws InvalidCastException if the holder is not a ShipOverview.
		m_shipOverview = (ShipOverview)m_partHolder;
	}

	protected void Update()
	{
		base.Update();
	}
	
	protected override string ProcessTargetingDisplay (float[] _stats)
	{
		string _value = string.Empty;
		
		// Only the first element is shown, as a percentage; for example, 75 becomes "75%".
		_value = "" + _stats[0] + "%";
		
		return _value;
	}

	public override void ButtonPressed()
	{
		ShowPanels(!Open);

		// Only opening, not closing, notifies the hangar menu.
		if(Open)
			Global.HangarMenu.PanelIsOpening(Hangar.PanelType.ShipOverview);
	}
}
