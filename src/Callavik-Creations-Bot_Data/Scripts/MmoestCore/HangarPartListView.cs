/*
 * Shows a scrollable list of parts for the hangar's selected part type. It reuses the row items
 * already under the grid and spawns more from a prefab when a part set is longer than the pool.
 * SetContent fills and positions the rows and hides any extras. Two indexes track the row whose
 * mark is pressed and the row shown as equipped, and each change clears the old row's visuals
 * before marking the new one. Rows reach back through their Parent link into SelectMark, which
 * then informs the hangar.
 */
using UnityEngine;
using System.Collections.Generic;

public class HangarPartListView : MonoBehaviour {

	public Transform HangarPartListViewItemPrefab;

	private UIGrid m_gridContainer;

	private UIDraggablePanel m_panel;

	private List<HangarPartListViewItem> m_itemList = new List<HangarPartListViewItem>();

	private UILabel m_partTypeTitle;

	private Hangar m_hangar;

	/// <summary>
	/// Indexed by m_hangar.SelectedPartTypeIndex, so that index must stay within these thirteen
	/// entries.
	/// </summary>
	private string[] PART_TYPE_TITLES = new string[] { "Hulls", "Cockpits", "Wings", "Thrusters", "Power Core", "Shields", "Main Computers", 
		"Weapon Control Units", "Devices", "Add-Ons", "Main Weapons", "Wing Weapons 1", "Wing Weapons 2"};

	/// <summary>
	/// Both indexes point into m_itemList; -1 means no row is currently pressed or equipped.
	/// </summary>
	private int m_lastSelectedItemIndex = -1;
	private int m_lastEquipedItemIndex = -1;
	
	private void Awake() 
	{
		m_gridContainer = transform.Find("Display/Grid").GetComponent<UIGrid>();
		m_panel = transform.Find("Display").GetComponent<UIDraggablePanel>();
		m_partTypeTitle = transform.Find("Top/Label").GetComponent<UILabel>();

		// Rows already placed in the grid are adopted and linked back here so their mark clicks
		// reach SelectMark.
		m_itemList.AddRange(m_gridContainer.GetComponentsInChildren<HangarPartListViewItem>());

		for (int i = 0; i < m_itemList.Count; i++) 
		{
			m_itemList[i].Parent = this;
		}
	}

	private void Start() 
	{
		// The hangar reference is only set in Start, so SetContent needs Start to have run first.
		m_hangar = Global.HangarMenu;
	}

	public void SetContent(PartInfo[] _partsInfo)
	{
		//show part type title name:
		m_partTypeTitle.text = PART_TYPE_TITLES[m_hangar.SelectedPartTypeIndex];

		//Add more HangarListViewItem if necessary:
		m_panel.ResetPosition();

		// The pool only grows. Example: 5 existing rows and 8 parts spawn 3 more, and a later call
		// with 4 parts just hides 4 rows.
		if (m_itemList.Count < _partsInfo.Length)
		{
			int newSpawnCount = _partsInfo.Length - m_itemList.Count;

			for (int i = newSpawnCount; i > 0; i--) 
			{
				Transform newPartRow = (Transform)Instantiate(HangarPartListViewItemPrefab);
				newPartRow.name = "Item";
				newPartRow.parent = m_gridContainer.transform;

				newPartRow.ResetLocal(true);

				m_itemList.Add(newPartRow.GetComponent<HangarPartListViewItem>());
				m_itemList[m_itemList.Count - 1].Parent = this;
			}
		}

		for (int i = 0; i < m_itemList.Count; i++) 
		{
			if (i < _partsInfo.Length)
			{
				m_itemList[i].Index = i;
				m_itemList[i].SetContent(_partsInfo[i]);
				// Rows are stacked manually at -cellHeight * i; with a cellHeight of 40, row 2
				// sits at y = -80.
				m_itemList[i].transform.localPosition = new Vector3(0,-1 * m_gridContainer.cellHeight * i);
				m_itemList[i].gameObject.SetActive(true);
			} 
			else
			{
				m_itemList[i].gameObject.SetActive(false);
			}
		}
		// The scroll panel is reset again after layout so it scrolls over the newly shown rows.
		m_panel.ResetPosition();
	}

	/// <summary>
	/// Releases the previously pressed row, finds the row showing _partID, then either makes it the
	/// equipped row or drops the old equipped row and presses _markIndex on it.
	/// </summary>
	public void ChangeMostRelevantPart(int _partID, int _markIndex, bool _isEquiped)
	{
		if (m_lastSelectedItemIndex != -1)
		{
			m_itemList[m_lastSelectedItemIndex].PressMark(-1);
		}

		// The first row whose part matches wins, because setting i to Count ends the loop. If no
		// row matches, the previous selected index is kept.
		for (int i = 0; i < m_itemList.Count; i++)
		{
			if(m_itemList[i].Part != null && m_itemList[i].Part.PartID == _partID)
			{
				m_lastSelectedItemIndex = i;
				i = m_itemList.Count;
			}
		}

		if (_isEquiped)
		{
			ChangeEquipedPart(m_lastSelectedItemIndex);
		}
		else
		{
			if (m_lastEquipedItemIndex != -1)
			{
				UnequipedCurrentPart();
			}
			// _markIndex is zero-based here, unlike the one-based _mark received by SelectMark.
			m_itemList[m_lastSelectedItemIndex].PressMark(_markIndex);
		}
	}

	public void ChangeEquipedPart()
	{
		ChangeEquipedPart(m_lastSelectedItemIndex);
	}

	public void ChangeEquipedPart(int _itemIndex)
	{
		if (m_lastEquipedItemIndex != -1)
		{
			m_itemList[m_lastEquipedItemIndex].SetEquiped();
			m_itemList[m_lastEquipedItemIndex].PressMark(-1);
		}
		m_lastEquipedItemIndex = _itemIndex;
		// The hangar's equipped Mark is one-based, so 1 is subtracted to get the button index.
		m_itemList[_itemIndex].SetEquiped(m_hangar.GetCurrentEquipedPart().Mark - 1);
		m_itemList[m_lastEquipedItemIndex].PressMark(m_hangar.LastSelectedMarkIndex);
	}

	public void UnequipedCurrentPart()
	{
		m_itemList[m_lastEquipedItemIndex].SetEquiped();
		m_itemList[m_lastEquipedItemIndex].PressMark(-1);
		m_lastEquipedItemIndex = -1;
	}

	public void SelectMark(int _index, int _mark)
	{
		if (m_lastSelectedItemIndex != -1)
		{
			m_itemList[m_lastSelectedItemIndex].PressMark(-1);
		}
		m_lastSelectedItemIndex = _index;

		// _mark comes one-based from the row's mark buttons. It is pressed zero-based, but passed
		// to the hangar unchanged.
		m_itemList[m_lastSelectedItemIndex].PressMark(_mark - 1, true);
		m_hangar.ChangeSelectedPart(m_itemList[_index].Part,_mark);
	}

	/// <summary>
	/// Besides hiding, every row's pressed and equipped visuals are cleared, so the next display
	/// starts unmarked.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
		for (int i = 0; i < m_itemList.Count; i++) 
		{
			m_itemList[i].PressMark(-1);
			m_itemList[i].SetEquiped();
		}
	}

	/// <summary>
	/// Only the title and row visibility are reset; row contents and the tracked indexes are kept.
	/// </summary>
	public void Clear()
	{
		m_partTypeTitle.text = string.Empty;

		for (int i = 0; i < m_itemList.Count; i++) 
		{
			m_itemList[i].gameObject.SetActive(false);
		}
	}
}
