/*
 * Highlights the part button whose id matches the part shown on the specs screen.
 */
using UnityEngine;

public class PartList : MonoBehaviour
{
	public DataDisplay SpecsScreen;

	public Button[] Buttons;

	private int[] m_buttons;

	public int DefaultLastDisplayed;

	private int m_lastDisplayed;

	public int LastDisplayed
	{
		get
		{
			return m_lastDisplayed;
		}
		set
		{
			m_lastDisplayed = value;
		}
	}

	private void Awake()
	{
		m_buttons = new int[Buttons.Length];
		for (int i = 0; i < Buttons.Length; i++)
		{
			// Each button needs a SpecsUpdater, and its Id is cached once here.
			m_buttons[i] = Buttons[i].GetComponent<SpecsUpdater>().Id;
		}
	}

	private void Update()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			// Exactly the matching button is selected; all buttons are deselected while the specs
			// screen is inactive.
			Buttons[i].Selected = m_buttons[i] == SpecsScreen.PartDisplayedID && SpecsScreen.gameObject.activeInHierarchy;
		}
	}
}
