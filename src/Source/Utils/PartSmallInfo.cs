/*
 * Renders a loaded part's quick stats into a label TextMesh and a value TextMesh, plus up to two
 * damage-type icons. It rebuilds all of them from the parent holder whenever the holder broadcasts
 * InitPart, reading the holder's current mark and mode.
 */
using System;
using System.Linq;
using UnityEngine;

public class PartSmallInfo : PartHolderPart
{
	#region Member Variables

	public enum StatDisplayType:int
	{
		NORMAL, TYPE, DAMAGE
	}

	#region Private Variables

	private TextMesh					m_text;
	private TextMesh					m_stats;
	protected DTypeIcon[]				m_dTypeIcons;

	#endregion

	#endregion

	#region Monobehaviour Functions

	protected override void Awake()
	{
		// Runs PartHolderPart.Awake, which caches the parent holder.
		BaseAwake();

		// Dtype Icons
		m_dTypeIcons = new DTypeIcon[2];


		// Resolve Title Name
		m_text = transform.Find("Text").GetComponent<TextMesh>();
		m_text.text = string.Empty;

		// Resolve Stats text
		m_stats = transform.Find("StatsText").GetComponent<TextMesh>();
		m_stats.text = string.Empty;

		// Resolve Dtype Icons
		m_dTypeIcons[0] = transform.Find("DTypeIcon1").GetComponent<DTypeIcon>();
		m_dTypeIcons[1] = transform.Find("DTypeIcon2").GetComponent<DTypeIcon>();

		// All Icons Inactive
		for(int i = 0; i < m_dTypeIcons.Length; ++i)
		{
			m_dTypeIcons[i].gameObject.SetActive(false);
		}
	}

	protected void BaseAwake()
	{
		base.Awake();
	}

	protected override void InitPart()
	{
		base.InitPart();

		// In case returning from a different part
		// Set all text to blank
		m_text.text = string.Empty;
		m_stats.text = string.Empty;

		// If part is initialized
		if(m_partHolder.Info != null)
		{
			// There is one row per entry in the second dimension of QuickStats. Values are read at
			// [mark, row, mode], while DamageTypes is indexed [mode][mark].
			for(int i = 0; i < m_partHolder.QuickStats.GetLength(1); ++i)
			{
				m_text.text += m_partHolder.StatsText[i] + "\n";
				float stat = m_partHolder.QuickStats[m_partHolder.CurrentDisplayedMark, i, m_partHolder.CurrentDisplayedMode];
				// When row 1 is labelled Damage, icon j is shown only while the part has more than
				// j damage types at this mode and mark. Each icon receives the same type for both
				// arguments.
				if(i == 1 && m_partHolder.StatsText[i] == "Damage")
				{
					m_stats.text += stat + "   \n";
					for(int j = 0; j < m_dTypeIcons.Length; ++j)
					{
						if(j < m_partHolder.Info.DamageTypes[m_partHolder.CurrentDisplayedMode][m_partHolder.CurrentDisplayedMark].Length)
						{
							m_dTypeIcons[j].gameObject.SetActive(true);
							m_dTypeIcons[j].SetDtypes((int)m_partHolder.Info.DamageTypes[m_partHolder.CurrentDisplayedMode][m_partHolder.CurrentDisplayedMark][j], (int)m_partHolder.Info.DamageTypes[m_partHolder.CurrentDisplayedMode][m_partHolder.CurrentDisplayedMark][j]);
						}
						else
							m_dTypeIcons[j].gameObject.SetActive(false);
					}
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
					// is written first into an emptied text. The value is shown as its BDPartsEnum
					// name.
					if(i == 0 && m_partHolder.StatsText[i] == "Type")
					{
						m_stats.text = (StatsManager.BDPartsEnum)stat + "\n";
					}
					else
						m_stats.text += stat + "\n";
				}
				// A blank line after the third row sets the first three stats apart in both
				// columns.
				if(i == 2)
				{
					m_text.text  += "\n";
					m_stats.text += "\n";
				}
			}
		}
	}

	void Update()
	{

	}

	#endregion
}
