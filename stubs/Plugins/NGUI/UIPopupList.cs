// Stand-in for NGUI 2.x UIPopupList (Tasharen Entertainment) with the game's patched members; not the real NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	string m_selection;
	int m_index = -1;

	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public UILabel textLabel;

	public string selection
	{
		get { return m_selection; }
		set { Select(m_index >= 0 && m_index < items.Count && items[m_index] == value ? m_index : items.IndexOf(value), value); }
	}

	void Start()
	{
		if (string.IsNullOrEmpty(m_selection))
		{
			if (items.Count > 0) SetSelectedIndex(0);
		}
		else
		{
			string s = m_selection;
			m_selection = null;
			selection = s;
		}
	}

	// patched members of the game's NGUI copy (index-based access, items replaced at once)
	public int GetSelectedIndex()
	{
		if (m_index < 0 || m_index >= items.Count || items[m_index] != m_selection) m_index = items.IndexOf(m_selection);
		return m_index;
	}

	public void SetSelectedIndex(int _index)
	{
		Select(_index, items[_index]);
	}

	public void SetSelection(string _item)
	{
		selection = _item;
	}

	public void SetContent(string[] _items)
	{
		items = new List<string>(_items);
		if (items.Count > 0 && !items.Contains(m_selection)) SetSelectedIndex(0);
	}

	void Select(int _index, string _item)
	{
		m_index = _index;
		if (m_selection == _item) return;
		m_selection = _item;
		if (textLabel != null) textLabel.text = _item;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, _item, SendMessageOptions.DontRequireReceiver);
	}
}
