/*
 * Links four mark buttons, found at MarkButtons/mk1 to mk4, to the parent PartHolder and keeps one
 * of them shown as selected.
 */
using UnityEngine;

public class PartMarks : MonoBehaviour
{
	#region Member Variables

	private	PartHolder				m_parentPartHolder;

	private MarkButton[]			m_markButtons = new MarkButton[4];
	private int						m_lastButtonSelected = -1;

	#endregion

	#region Monobehaviour Functions

	void Start()
	{
		// Get reference to the parent part holder
		m_parentPartHolder = transform.parent.GetComponent<PartHolder>();

		// Populate array with mark buttons
		for(int i = 0; i < m_markButtons.Length; ++i)
		{
			m_markButtons[i] = transform.Find("MarkButtons/mk" + (i + 1).ToString()).GetComponent<MarkButton>();
		}
	}

	void Update () 
	{
	
	}

	#endregion

	#region Event Functions

	/// <summary>
	/// Expects a 1-based mark from 1 to 4. For example, mark 3 deselects the previous button,
	/// passes 3 to the holder (which stores index 2) and selects mk3 at index 2.
	/// </summary>
	public void MarkSelected(int _mark)
	{
		if(m_lastButtonSelected != -1)
		{
			m_markButtons[m_lastButtonSelected].Button.Selected = false;
		}
		m_lastButtonSelected = _mark - 1;
		m_parentPartHolder.ChangeDisplayedMark(_mark);
		m_markButtons[m_lastButtonSelected].Button.Selected = true;
	}

	#endregion
}
