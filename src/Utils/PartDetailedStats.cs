/*
 * Drives a sliding details panel that lists a part's stats, either as a general sheet with
 * resistance and targeting blocks or as a weapon stat list. Awake looks up the child labels and
 * records the open X positions. InitPart clears the labels and refills them from
 * m_partHolder.DetailsStats for the current mark and mode. ButtonPressed and ShowPanels set Open
 * and m_updatePosition, and Update then eases the panel between ClosedXPos and the recorded open
 * position, showing its contents only once it is fully open. Each numeric stat key is turned into
 * text through ProcessStatDisplay and StatToDisplay.
 */
using System;
using System.Linq;
using UnityEngine;

public class PartDetailedStats : PartHolderPart
{
	#region Member Variables

	/// <summary>
	/// When false, the extra pane's contents stay hidden and Update holds that pane at local X 0
	/// instead of sliding it.
	/// </summary>
	public bool HasExtra = false;

	/// <summary>
	/// Formatting kinds handled by StatToDisplay; ProcessStatDisplay picks one from a numeric stat
	/// key.
	/// </summary>
	public enum StatDisplayType:int
	{
		NORMAL, DIFFERENCE, RANGE, RATE, TARGETING
	}

	#region Private Variables

	protected PartDetailsButton					m_detailsButton;

	private	Transform							m_enableItems;

	protected UILabel							m_text;
	protected UILabel							m_stats;
	protected UILabel[]							m_resistances = new UILabel[6];
	protected Transform							m_resistanceHolder;
	protected UILabel[]							m_targeting = new UILabel[2];
	protected UILabel[]							m_targetingTitle = new UILabel[2];
	protected Transform							m_targetingHolder;
	
	/// <summary>
	/// Set by InitPart from the part type and read by ShowPanels to choose which of the two panel
	/// backgrounds to show.
	/// </summary>
	protected bool								m_displayWeaponPanel = false;
	protected Transform							m_defaultPanelVisual;
	protected Transform							m_weaponPanelVisual;
	protected Transform							m_extraPanelVisual;
	protected Transform							m_extraPane;
	protected Transform							m_extraEnable;
	
	#endregion

	#region Position Settings

	/// <summary>
	/// Local X the panel slides to when closed; the open X is whatever the transform held in Awake.
	/// </summary>
	public float			ClosedXPos;
	public bool				Open = false;
	public float			MoveTime = 0.5f;

	/// <summary>
	/// Animation progress, 0 closed to 1 open; it starts at -1 so the first Update with Open false
	/// snaps it to 0 and stops moving.
	/// </summary>
	private float			m_moveLerp = -1f;
	private float			m_openTarget;
	private float			m_openTargetExtra;
	/// <summary>
	/// True while Update should keep moving the panel; cleared when the lerp reaches an end and set
	/// again by ShowPanels.
	/// </summary>
	private bool			m_updatePosition = true;

	#endregion

	#endregion

	#region Monobehaviour Functions
	
	protected override void Awake ()
	{
		base.Awake();

		m_detailsButton = base.transform.Find("ExtraPane/DetailsButton").GetComponent<PartDetailsButton>();

		// Positioning
		m_openTarget = base.transform.localPosition.x; // Has to save position at the start or open and closed positions might be switched

		m_enableItems = base.transform.Find("EnableItems");

		// Resolve Title Name
		m_text = m_enableItems.Find("Text").GetComponent<UILabel>();
		m_text.text = string.Empty;

		// Resolve Stats text
		m_stats = m_enableItems.Find("StatsText").GetComponent<UILabel>();
		m_stats.text = string.Empty;

		// Resolve Resistances stat labels
		m_resistanceHolder = m_enableItems.Find("Resistances");
		m_resistances[0] = m_resistanceHolder.Find("1Ignition/Stat").GetComponent<UILabel>();
		m_resistances[1] = m_resistanceHolder.Find("2Detonation/Stat").GetComponent<UILabel>();
		m_resistances[2] = m_resistanceHolder.Find("3Overload/Stat").GetComponent<UILabel>();
		m_resistances[3] = m_resistanceHolder.Find("4Perforation/Stat").GetComponent<UILabel>();
		m_resistances[4] = m_resistanceHolder.Find("5Distortion/Stat").GetComponent<UILabel>();
		m_resistances[5] = m_resistanceHolder.Find("6Decay/Stat").GetComponent<UILabel>();
		// Make resistances holder inactive
		m_resistanceHolder.gameObject.SetActive(false);

		// Resolve Targeting stat labels
		m_targetingHolder = m_enableItems.Find("Targeting");
		m_targeting[0] = m_targetingHolder.Find("1Width/Stat").GetComponent<UILabel>();
		m_targetingTitle[0] = m_targetingHolder.Find("1Width/Text").GetComponent<UILabel>();
		m_targeting[1] = m_targetingHolder.Find("2Range/Stat").GetComponent<UILabel>();
		m_targetingTitle[1] = m_targetingHolder.Find("2Range/Text").GetComponent<UILabel>();
		// Make targeting holder inactive
		m_targetingHolder.gameObject.SetActive(false);

		// Get Extra pane
		m_extraPane = base.transform.Find("ExtraPane");
		// The extra pane slides between local X 0 and this captured value, so it must be read
		// before Update first moves it.
		m_openTargetExtra = m_extraPane.transform.localPosition.x; // Has to save position at the start or open and closed positions might be switched
		m_extraEnable = m_extraPane.Find("EnableItems");

		m_defaultPanelVisual = base.transform.Find("PanelDefault");
		m_weaponPanelVisual = base.transform.Find("PanelWeapon");

		m_extraPanelVisual = m_extraPane.Find("Panel");
	}

	// Base Init
	// Used so weapons can also use this as a base
	protected void BaseInit()
	{
		// Partholder init
		base.InitPart();

		// In case returning from a different part
		// Set all text to blank
		m_text.text = string.Empty;
		// Clearing matters because DefaultDisplay and WeaponDisplay append with +=; without it the
		// previous part's lines would remain.
		m_stats.text = string.Empty;
		m_targeting[0].text = string.Empty;
		m_targeting[1].text = string.Empty;
	}

	/// <summary>
	/// Parts with PartType 4 or 5 get the weapon list and every other type gets the general list;
	/// with no Info, all content groups are hidden.
	/// </summary>
	protected override void InitPart()
	{
		// Base Init
		BaseInit();

		// If part is initialized
		if(m_partHolder.Info != null)
		{
			// If part IS a weapon
			if(m_partHolder.Info.PartType == 4 || m_partHolder.Info.PartType == 5)
			{
				// Display weapon information
				WeaponDisplay();

				m_displayWeaponPanel = true;
			}
			// If part IS NOT a weapon
			else
			{
				// Display movement information
				DefaultDisplay();

				m_displayWeaponPanel = false;
			}

			// Activate relevant panels
			if(Open)
			{
				m_defaultPanelVisual.gameObject.SetActive(!m_displayWeaponPanel);
				m_weaponPanelVisual.gameObject.SetActive(m_displayWeaponPanel);
				// Once the panel has finished opening, Update no longer reaches its open branch,
				// so the contents are switched on here directly.
				if(!m_updatePosition)
				{
					m_enableItems.gameObject.SetActive(true);
					m_extraEnable.gameObject.SetActive(HasExtra);
				}
			}
			m_resistanceHolder.gameObject.SetActive(!m_displayWeaponPanel);
			m_targetingHolder.gameObject.SetActive(!m_displayWeaponPanel);
		}
		// If part is NOT initialized
		else
		{
			m_enableItems.gameObject.SetActive(false);
			m_extraEnable.gameObject.SetActive(false);
			m_resistanceHolder.gameObject.SetActive(false);
			m_targetingHolder.gameObject.SetActive(false);
		}
	}

	#endregion

	#region Utility Functions	

	protected  void DefaultDisplay()
	{
		float		stat;
		int			statKey;
		string 		stringStat = string.Empty;

		// Index i selects both the slot DetailsStats[mark, i, mode] and its key in
		// DetailStatsOrder: 0-3 and 10-18 go to the text columns, 4-9 to the six resistance
		// labels, and 19-20 to targeting width and range, while 21 and up are left for
		// WeaponDisplay.
		for(int i = 0; i < PartHolderInfo.DetailStatsOrder.Length; ++i)
		{
			stat = m_partHolder.DetailsStats[m_partHolder.CurrentDisplayedMark, i, m_partHolder.CurrentDisplayedMode];
			statKey = PartHolderInfo.DetailStatsOrder[i];

			// Regular stats
			if(i < 4 || (i > 9 && i < 19))
			{
				stringStat = ProcessStatDisplay(statKey, stat);

				m_stats.text += stringStat + "\n";

				// A NORMAL stat of 0 formats as empty text, so its title is wrapped in colour
				// markup to show it dimmed, and the blank stat line keeps both columns aligned.
				if(stringStat != string.Empty)
					m_text.text += m_partHolder.DetailsText[i] + "\n";
					else m_text.text += "[555555]" + m_partHolder.DetailsText[i] + "[-]\n";

				// After the fourth stat, both columns get the same five blank lines, so titles and
				// values stay on matching rows.
				if(i == 3)
				{
					m_text.text  += new string('\n', 5);
					m_stats.text += new string('\n', 5);
				}
			}
			// Resistances
			else if(i >= 4 && i <= 9)
			{
				// Index 4 fills m_resistances[0] and index 9 fills m_resistances[5].
				m_resistances[i - 4].text = ProcessStatDisplay(statKey, stat);
			}
			else if(i >= 19 && i <= 20)
			{
				stringStat = ProcessStatDisplay(statKey, stat);

				m_targeting[i - 19].text = stringStat;

				string s = i == 19 ? "Width" : "Range";
				
				if(stringStat != string.Empty)
					m_targetingTitle[i - 19].text = s;
				else m_targetingTitle[i - 19].text = "[555555]" + s + "[-]";
			}

		}
	}

	protected  void WeaponDisplay()
	{
		float		stat;
		int			statKey;
		// Weapon stats start at index 21, past the general and targeting entries used by
		// DefaultDisplay.
		int			i = 21;

		for(; i < PartHolderInfo.DetailStatsOrder.Length; ++i)
		{
			stat = m_partHolder.DetailsStats[m_partHolder.CurrentDisplayedMark, i, m_partHolder.CurrentDisplayedMode];
			statKey = PartHolderInfo.DetailStatsOrder[i];

			// Indices beyond the part's RefinedInfo.DetailsStats length are skipped. Key 29 is
			// also skipped because the key 28 case already reads that slot as i + 1 and shows the
			// pair as a range, e.g. 2 and 5 give "2-5".
			if(i < m_partHolder.Info.RefinedInfo.DetailsStats.Length && statKey != 29)
			{
				// Weapon Radius requires special case
				if(statKey == 28)
				{
					m_stats.text += ProcessStatDisplay(statKey, new float[] {stat, m_partHolder.DetailsStats[m_partHolder.CurrentDisplayedMark, i + 1, m_partHolder.CurrentDisplayedMode]}) + "\n";
				}
				// Special case for fire rate
				else if(statKey == 31)
				{
					// The stored value is inverted first; e.g. 0.25 becomes 1/0.25 = 4, which the
					// RATE case shows as "4.00/sec".
					m_stats.text += ProcessStatDisplay(statKey, 1f/stat) + "\n";
				}
				else
					m_stats.text += ProcessStatDisplay(statKey, stat) + "\n";

				m_text.text += m_partHolder.DetailsText[i] + "\n";
			}
		}
	}

	#endregion

	protected void Update()
	{
		if(m_updatePosition)
		{
			// Open
			if(Open)
			{
				// Each frame adds deltaTime/MoveTime; with MoveTime 0.5 and 0.02 s frames that is
				// 0.04, about 25 frames, and the frame after it passes 1 clamps it and stops
				// movement.
				if(m_moveLerp < 1)
				{
					m_moveLerp += Time.deltaTime/MoveTime;
				}
				else if(m_moveLerp != 1)
				{
					m_updatePosition = false;
					m_moveLerp = 1;
				}

				// Contents appear only after the slide has ended.
				if(!m_updatePosition && !m_enableItems.gameObject.activeInHierarchy)
				{
					m_enableItems.gameObject.SetActive(true);
					m_extraEnable.gameObject.SetActive(HasExtra);
				}
			}
			// Close
			else
			{
				if(m_moveLerp > 0)
				{
					m_moveLerp -= Time.deltaTime/MoveTime;
				}
				else if(m_moveLerp != 0)
				{
					m_updatePosition = false;
					m_moveLerp = 0;
				}

				// On closing, the contents hide at once, while the backgrounds stay until the
				// slide back has finished.
				if(m_enableItems.gameObject.activeInHierarchy)
				{
					m_enableItems.gameObject.SetActive(false);
					m_extraEnable.gameObject.SetActive(false);
				}

				if(!m_updatePosition)
				{
					m_weaponPanelVisual.gameObject.SetActive(false);
					m_defaultPanelVisual.gameObject.SetActive(false);
					m_extraPanelVisual.gameObject.SetActive(false);
				}
			}

			// Mathf.Lerp clamps its factor to 0..1, so the -1 start value or a small overshoot
			// past 1 still gives the end positions.
			float newDetailPos = Mathf.Lerp(ClosedXPos, m_openTarget, m_moveLerp);
			base.transform.localPosition = new Vector3(newDetailPos, base.transform.localPosition.y, base.transform.localPosition.z);

			float newExtraPos = Mathf.Lerp(0f, m_openTargetExtra, m_moveLerp);
			m_extraPane.localPosition = new Vector3(HasExtra ? newExtraPos : 0f, m_extraPane.localPosition.y, m_extraPane.localPosition.z);
		}
	}

	#region Text Conversion

	public string StatToDisplay(StatDisplayType _type, float _stat)
	{
		return StatToDisplay(_type, new float[] {_stat});
	}

	/// <summary>
	/// Callers must pass at least one value, and two for RANGE; RATE also reads m_partHolder.Info,
	/// so the part must be initialized.
	/// </summary>
	public string StatToDisplay(StatDisplayType _type, float[] _stats)
	{

		string displayText = string.Empty;

		switch(_type)
		{
			case StatDisplayType.NORMAL:
			{
				// Zero yields an empty string, and DefaultDisplay relies on this to dim the
				// matching title.
				displayText = _stats[0] != 0 ? _stats[0].ToString() : string.Empty;

				break;
			}
			case StatDisplayType.DIFFERENCE:
			{
				// Positive values get a leading '+': 3 gives "+3", -2 gives "-2" and 0 gives "0".
				if(_stats[0] > 0)
				{
					displayText = "+";
				}

				displayText += _stats[0].ToString();

				break;
			}
			case StatDisplayType.RANGE:
			{
				displayText = _stats[0].ToString() + "-" + _stats[1].ToString();

				break;
			}
			case StatDisplayType.RATE:
			{
				// WeaponTypeID 4 shows the word "Continuous" instead of a rate.
				if(m_partHolder.Info.WeaponTypeID != 4)
				{
					displayText = _stats[0].ToString("0.00") + "/sec";
				}
				else
					displayText = "Continuous";

				break;
			}
			case StatDisplayType.TARGETING:
			{
				displayText = ProcessTargetingDisplay(_stats);

				break;
			}
		}

		return displayText;
	}

	/// <summary>
	/// Standard function for converting a stat value to a display value
	/// Has seperate functions for different stat types into 5 different
	/// categories
	/// </summary>
	/// <returns>String for display in text mesh</returns>
	public string ProcessStatDisplay(int _type, float _stat)
	{
		return ProcessStatDisplay(_type, new float[] {_stat});
	}

	/// <summary>
	/// Keys 28 and 29 are ranges, 31 is fire rate, 26 and 27 are targeting, and any other key uses
	/// NORMAL formatting.
	/// </summary>
	public string ProcessStatDisplay(int _type, float[] _stats)
	{
		if(_type == 28 || _type == 29)
		{
			return StatToDisplay(StatDisplayType.RANGE, _stats);
		}
		// Fire Rate
		else if(_type == 31)
		{
			return StatToDisplay(StatDisplayType.RATE, _stats);
		}
		else if(_type == 26 || _type == 27)
		{
			return StatToDisplay(StatDisplayType.TARGETING, _stats);
		}

		return StatToDisplay(StatDisplayType.NORMAL, _stats);
	}

	/// <summary>
	/// Virtual so that subclasses can change targeting text; here it formats like NORMAL, giving
	/// empty text for 0.
	/// </summary>
	protected virtual string ProcessTargetingDisplay(float[] _stats)
	{
		string displayText = _stats[0] != 0 ? _stats[0].ToString() : string.Empty;

		return displayText;
	}

	#endregion

	public void EnableDetailsButton(bool _enable)
	{
		m_detailsButton.Enabled(_enable);
	}

	/// <summary>
	/// Toggles the panel; only the opening direction notifies the hangar menu.
	/// </summary>
	public virtual void ButtonPressed()
	{
		ShowPanels(!Open);

		if(Open)
		{
			Global.HangarMenu.PanelIsOpening(Hangar.PanelType.PartInfo);
		}
	}

	public void ShowPanels(bool _show)
	{
		Open = _show;

		// Backgrounds are switched on only when showing; when hiding, they stay visible until
		// Update finishes the close slide and turns them off.
		if(_show)
		{
			// Activate Panels
			m_weaponPanelVisual.gameObject.SetActive(m_displayWeaponPanel);
			m_defaultPanelVisual.gameObject.SetActive(!m_displayWeaponPanel);
			m_extraPanelVisual.gameObject.SetActive(HasExtra);
		}

		// Enable or disable collider on panel visual
		m_defaultPanelVisual.collider.enabled = _show;
		m_weaponPanelVisual.collider.enabled = _show;
		m_extraPanelVisual.collider.enabled = _show;

		// Set move bool to true
		m_updatePosition = true;

		// Update Arrow texture
		m_detailsButton.UpdateArrowDirection();
	}
}
