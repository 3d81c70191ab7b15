using UnityEngine;

//==============================================================
// Attached : part type buttons of the hangar ("PartTypeButtons/Panel/NN...")
// Description : Selects its part type in the Hangar when clicked; its label turns red while
//               no part of this type is equipped (invalid state)
//==============================================================
public class SelectPartType : UIButtonClickEvent
{
	private Hangar m_hangar;
	private int m_partTypeIndex = -1;
	private Color m_validColor;

	private void Awake()
	{
		base.Awake();
		if (m_textContent)
			m_validColor = m_textContent.color;
	}

	public void SetHangar(Hangar _hangar, int _partTypeIndex)
	{
		m_hangar = _hangar;
		m_partTypeIndex = _partTypeIndex;
	}

	public void SetInvalidState(bool _invalid)
	{
		if (m_textContent)
			m_textContent.color = _invalid ? Global.LIGHT_RED : m_validColor;
	}

	protected override void OnClick()
	{
		if (isEnabled)
			m_hangar.ChangeSelectedPartType(m_partTypeIndex);
	}
}
