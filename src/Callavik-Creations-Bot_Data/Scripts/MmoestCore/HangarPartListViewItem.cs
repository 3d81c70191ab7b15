/*
 * Represents one row of the hangar part list: part name, keyword, and four mark buttons, each with
 * an XP bar. SetContent shows only the buttons of bought marks and fills the bars from mastery
 * points. A click on a mark button comes back through SelectMark and is forwarded to Parent
 * together with this row's Index. SetEquiped and PressMark take a zero-based mark index, and -1
 * resets every button.
 */
using UnityEngine;

public class HangarPartListViewItem : MonoBehaviour {

	public int Index; 

	public HangarPartListView Parent;

	private UILabel m_partNameLabel;
	private UILabel m_shortDescriptionLabel; 

	private PartInfo m_partInfo;

	public Color EquipedColor;
	private Color m_nameDefaultColor;

	/// <summary>
	/// Four slots, found under the children Mark1 to Mark4.
	/// </summary>
	private SelectMark[] m_markButtons = new SelectMark[4];
	private UISlider[] m_markXpBars = new UISlider[4];

	public PartInfo Part
	{ 
		get { return m_partInfo; }
	}

	private void Awake() 
	{
		m_partNameLabel = transform.Find("PartName").GetComponent<UILabel>();
		m_nameDefaultColor = m_partNameLabel.color;
		m_shortDescriptionLabel = transform.Find("ShortDesc").GetComponent<UILabel>();

		InitMarkButtons();
	}

	private void InitMarkButtons()
	{
		for (int i = 0; i < m_markButtons.Length; i++) 
		{
			m_markButtons[i] = transform.Find("Mark" + (i+1) + "/Button").GetComponent<SelectMark>();
			// Buttons are given one-based mark numbers, which they hand back to SelectMark.
			m_markButtons[i].Init(i+1,this);
			m_markXpBars[i] = transform.Find("Mark" + (i+1) + "/ExpProgress").GetComponent<UISlider>();
		}
	}

	public void SetContent(PartInfo _info)
	{
		m_partInfo = _info;

		m_partNameLabel.text = m_partInfo.PartName;
		m_shortDescriptionLabel.text = _info.PartKeyword;

		int topFilledIndex = -1;
		bool filled = false;

		for (int i = 0; i < m_partInfo.BoughtMarks.Length; i++) 
		{
			filled = m_partInfo.BoughtMarks[i];
			
			m_markButtons[i].gameObject.SetActive(filled);

			// A bar is full once points reach that mark's XP. Only the bar right after the last
			// full one gets a partial fill; later ones are empty. Example: MarkXP
			// {100,300,600,1000} and 400 points give 1, 1, (400-300)/(600-300) = 0.33, and 0.
			if (m_partInfo.MasteryPoints >= m_partInfo.PartReq.MarkXP[i])
			{
				m_markXpBars[i].sliderValue = 1f;
				topFilledIndex = i;
			} else if (i > topFilledIndex + 1)
			{
				m_markXpBars[i].sliderValue = 0;
			} else {
				float diff = i > 0 ? (m_partInfo.MasteryPoints - m_partInfo.PartReq.MarkXP[i-1]) : m_partInfo.MasteryPoints; 
				float originLevelXP = i > 0 ? m_partInfo.PartReq.MarkXP[i-1] : 0;

				float leveltarget = m_partInfo.PartReq.MarkXP[i] - originLevelXP; 
				m_markXpBars[i].sliderValue = diff / leveltarget;

			}
		}
	}

	public void SelectMark(int _mark)
	{
		Parent.SelectMark(Index, _mark);
	}

	/// <summary>
	/// -1 restores the default name colour and clears every button's equipped state. Any other
	/// index tints the name and flags just that button, without clearing the others.
	/// </summary>
	public void SetEquiped(int _markIndex = -1)
	{
		if (_markIndex != -1)
		{
			m_partNameLabel.color = EquipedColor;
			m_markButtons[_markIndex].SetEquiped(true);
		} else
		{
			m_partNameLabel.color = m_nameDefaultColor;
			for (int i = 0; i < m_markButtons.Length; i++) 
			{
				m_markButtons[i].SetEquiped(false);
			}
		}
	}

	/// <summary>
	/// -1 releases every button; any other index presses that one button and leaves the others as
	/// they are.
	/// </summary>
	public virtual void PressMark(int _markIndex, bool _pressed = false)
	{
		if (_markIndex != -1)
		{
			m_markButtons[_markIndex].PressVisual(true);
		} else
		{
			for (int i = 0; i < m_markButtons.Length; i++) 
			{
				m_markButtons[i].PressVisual(false);
			}
		}
	}
}
