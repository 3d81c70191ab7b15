/*
 * Provides one row of the key binding window: action name, main and alternate key buttons, and a
 * mouse-movement dropdown for each binding. SetKey1 and SetKey2 show a key string and move the
 * matching dropdown to the mouse movement that string names, or back to "-". The OnSetSpecialInput
 * handlers report a changed dropdown choice to the parent window as a special key index. Selecting
 * a key or starting capture also goes to the parent, tagged with ControlID.
 */
using UnityEngine;

public class KeybindListViewElement : MonoBehaviour {

	public int ControlID;

	private UILabel m_lblActionName;
	private UIButtonClickEvent m_btnKey1;
	private UIButtonClickEvent m_btnKey2;
	private UIPopupList m_ddSpecialInput1;
	private UIPopupList m_ddSpecialInput2;

	/// <summary>
	/// The last dropdown index is kept so the handlers react only to real changes. SetKey updates
	/// it too, so a dropdown moved by code is not reported back to the parent.
	/// </summary>
	private int m_lastSelectedSpecialInputIndex1;
	private int m_lastSelectedSpecialInputIndex2;

	private KeyBindingWindow m_parent;

	/// <summary>
	/// Index 0 ("-") means no special input; entries 1 to 4 map to m_specialKeyIndex[index - 1].
	/// </summary>
	private string[] m_specialInputStrings = { "-", "Mouse Up", "Mouse Down", "Mouse Left", "Mouse Right"};
	/// <summary>
	/// Example: choosing "Mouse Down" (dropdown index 2) sends m_specialKeyIndex[1], which is 5, to
	/// the parent.
	/// </summary>
	private int[] m_specialKeyIndex = { 4, 5, 2, 3 };

	void Awake ()
	{
		m_lblActionName = transform.Find("ActionName").GetComponent<UILabel>();
		m_btnKey1 = transform.Find("MainBind/Button").GetComponent<UIButtonClickEvent>();
		m_btnKey2 = transform.Find("AltBind/Button").GetComponent<UIButtonClickEvent>();
		m_ddSpecialInput1 = transform.Find("MainBind/ddSpecialInput").GetComponent<UIPopupList>();
		m_ddSpecialInput2 = transform.Find("AltBind/ddSpecialInput").GetComponent<UIPopupList>();

		m_ddSpecialInput1.SetContent(m_specialInputStrings);
		m_ddSpecialInput2.SetContent(m_specialInputStrings);
	}
	
	void Start () 
	{
	}

	public void Init(KeyBindingWindow _parent, int _controlID, string _actionName)
	{
		m_parent = _parent;
		ControlID = _controlID;
		// The GameObject name is derived from the ID, so ControlID 7 becomes "7Item".
		name = ControlID + "Item";
		m_lblActionName.text = _actionName;
	}

	public void StickyButton(bool _isAlt, bool _stick)
	{
		(_isAlt ? m_btnKey2 : m_btnKey1).ShowHover(_stick);
	}

	public void SetKeyBind(string _key1String, string _key2String)
	{
		SetKey1(_key1String);
		SetKey2(_key2String);
	}

	public void SetKey1(string _key1String)
	{
		//special case of mouse inputs
		int mouseSpecialInput = IsMouseMovement(_key1String);
		// A mouse-movement string selects its dropdown entry. Otherwise the dropdown is reset to
		// "-", but only if it is not already there.
		if (mouseSpecialInput != -1)
		{
			m_lastSelectedSpecialInputIndex1 = mouseSpecialInput;
			m_ddSpecialInput1.SetSelectedIndex(mouseSpecialInput);
		} else if (m_ddSpecialInput1.GetSelectedIndex() != 0)
		{
			m_lastSelectedSpecialInputIndex1 = 0;
			m_ddSpecialInput1.SetSelectedIndex(0);
		}

		m_btnKey1.Text = _key1String;
	}
	public void SetKey2(string _key2String)
	{
		//special case of mouse inputs
		int mouseSpecialInput = IsMouseMovement(_key2String);
		if (mouseSpecialInput != -1)
		{
			m_lastSelectedSpecialInputIndex2 = mouseSpecialInput;
			m_ddSpecialInput2.SetSelectedIndex(mouseSpecialInput);
		} else if (m_ddSpecialInput2.GetSelectedIndex() != 0)
		{
			m_lastSelectedSpecialInputIndex2 = 0;
			m_ddSpecialInput2.SetSelectedIndex(0);
		}

		m_btnKey2.Text = _key2String;
	}

	private int IsMouseMovement(string _keyString)
	{
		// The search starts at 1 so that "-" never matches; ordinary key names return -1.
		for (int i = 1; i < m_specialInputStrings.Length; i++) 
		{
			if (m_specialInputStrings[i] == _keyString)
			{
				return i;
			}
		}
		return -1;
	}

	private void SelectKeybind(bool _isAltKey)
	{
		m_parent.SelectKeybind(ControlID, _isAltKey);
	}

	private void StartKeyCapture(bool _isAltKey)
	{
		m_parent.StartKeyCapture(ControlID, _isAltKey);
	}

	private void OnSetSpecialInput1()
	{
		int selectedIndex = m_ddSpecialInput1.GetSelectedIndex();
		if (m_lastSelectedSpecialInputIndex1 != selectedIndex)
		{
			m_lastSelectedSpecialInputIndex1 = selectedIndex;
			// Choosing "-" records the change but sends nothing to the parent.
			if (selectedIndex != 0)
			{
				m_parent.SetSpecialInput(ControlID, false, m_specialKeyIndex[selectedIndex - 1]);
			}
		}
	}
	private void OnSetSpecialInput2()
	{
		int selectedIndex = m_ddSpecialInput2.GetSelectedIndex();
		if (m_lastSelectedSpecialInputIndex2 != selectedIndex)
		{
			m_lastSelectedSpecialInputIndex2 = selectedIndex;
			if (selectedIndex != 0)
			{
				m_parent.SetSpecialInput(ControlID, true, m_specialKeyIndex[selectedIndex - 1]);
			}
		}
	}
}
