/*
 * NGUI version of the quick-stats view. On each InitPart broadcast it fills a label column, a
 * value column and a description from the parent holder, and InitDTypesIcon sets up a single
 * damage-type icon. Rows 3 to 5 get colour tags. When no part is loaded, all three labels are
 * blanked and the icon is hidden.
 */
using System;
using System.Linq;

public class PartSmallInfoNGUI : PartHolderPart
{
	#region Member Variables

	public enum StatDisplayType:int
	{
		NORMAL, TYPE, DAMAGE
	}

	#region Private Variables

	private UILabel						m_text;
	private UILabel						m_stats;
	private UILabel						m_desc;
	protected DTypeIcon[]				m_dTypeIcons;

	#endregion

	#endregion

	#region Monobehaviour Functions

	protected override void Awake()
	{
		BaseAwake();

		// Resolve Title Name
		m_text = transform.Find("Text").GetComponent<UILabel>();
		m_text.text = string.Empty;

		// Resolve Stats text
		m_stats = transform.Find("StatsText").GetComponent<UILabel>();
		m_stats.text = string.Empty;

		// Resolve Desc text
		m_desc = transform.Find("Desc").GetComponent<UILabel>();
		m_desc.text = string.Empty;

		// Dtype Icons
		m_dTypeIcons = new DTypeIcon[1];

		// Resolve Dtype Icons
		m_dTypeIcons[0] = transform.Find("DTypeIcon1").GetComponent<DTypeIcon>();
	}

	protected void BaseAwake()
	{
		base.Awake();
	}

	/// <summary>
	/// Hides the icon in Start, once Awake has resolved it.
	/// </summary>
	protected void Start()
	{
		// All Icons Inactive
		for(int i = 0; i < m_dTypeIcons.Length; ++i)
		{
			m_dTypeIcons[i].gameObject.SetActive(false);
		}
	}

	protected override void InitPart()
	{
		base.InitPart();

		// In case returning from a different part
		// Set all text to blank
		m_text.text = string.Empty;
		m_stats.text = string.Empty;
		m_desc.text = string.Empty;

		// If part is initialized
		if(m_partHolder.Info != null)
		{
			// Init description
			m_desc.text = m_partHolder.Info.PartDescription[m_partHolder.CurrentDisplayedMark];

			// Init stats
			for(int i = 0; i < m_partHolder.QuickStats.GetLength(1); ++i)
			{
				if (i == 3)
				{
					// Rows 3, 4 and 5 get an NGUI hex colour tag before their label; the other
					// rows get no tag.
					m_text.text += "[FFFFFF]" + m_partHolder.StatsText[i] + "\n";
				}
				else if (i == 4)
				{
					m_text.text += "[0DA9CF]" + m_partHolder.StatsText[i] + "\n";
				}
				else if (i == 5)
				{
					m_text.text += "[EBAF08]" + m_partHolder.StatsText[i] + "\n";
				}
				else
					m_text.text += m_partHolder.StatsText[i] + "\n";

				float stat = m_partHolder.QuickStats[m_partHolder.CurrentDisplayedMark, i, m_partHolder.CurrentDisplayedMode];
				// The Damage row writes its value with trailing spaces and sets up icon 0 for the
				// current mark and mode.
				if(i == 1 && m_partHolder.StatsText[i] == "Damage")
				{
					m_stats.text += stat + "        \n";
					InitDTypesIcon(m_partHolder.Info, m_partHolder.CurrentDisplayedMark, m_partHolder.CurrentDisplayedMode, 0);
				}
				else 
				{
					if(i == 1)
					{
						for(int j = 0; j < m_dTypeIcons.Length; ++j)
						{
							m_dTypeIcons[j].gameObject.SetActive(false);
						}
					}
					// This assigns rather than appends, which gives the same result because row 0
					// is written first into an emptied text. The value appears as its BDPartsEnum
					// name.
					if(i == 0 && m_partHolder.StatsText[i] == "Type")
					{
						m_stats.text = (StatsManager.BDPartsEnum)stat + "\n";
					}
					else
						m_stats.text += stat + "\n";
				}
				if(i == 2)
				{
					m_text.text  += "\n";
					m_stats.text += "\n";
				}
			}
		}
		else
		{
			for(int j = 0; j < m_dTypeIcons.Length; ++j)
			{
				m_dTypeIcons[j].gameObject.SetActive(false);
			}
		}
	}

	#endregion

	#region Utility Functions

	/// <summary>
	/// With two or more damage types only the first two are passed, so types {a, b, c} show a and
	/// b. With one type, the single-argument SetDtypes is used. With none, the icon is hidden.
	/// </summary>
	protected void InitDTypesIcon(PartInfo _part, int _markIndex, int _mode, int _index)
	{
		if(_part.DamageTypes[_mode][_markIndex].Length > 0)
		{
			if(_part.DamageTypes[_mode][_markIndex].Length > 1)
			{
				m_dTypeIcons[_index].SetDtypes((int)_part.DamageTypes[_mode][_markIndex][0], (int)_part.DamageTypes[_mode][_markIndex][1]);
			}
			else
				m_dTypeIcons[_index].SetDtypes((int)_part.DamageTypes[_mode][_markIndex][0]);
				
			m_dTypeIcons[_index].gameObject.SetActive(true);
		}
		else
			m_dTypeIcons[_index].gameObject.SetActive(false);
	}

	#endregion
}
