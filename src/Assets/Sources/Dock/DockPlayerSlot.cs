using UnityEngine;

// One player of the team in the dock menu (slot 0: the local player): its name, its ship slots (DockShipSlot children,
// in Ship.ShipNumber order) and where the ship sharing with that player stands.
public class DockPlayerSlot : MonoBehaviour
{
	public enum SharingState { ACCEPTED, ASK, PENDING_ACCEPT, PENDING_SENT, RESTRICTED }

	private SharingState m_currentSharingState = SharingState.ASK;
	private bool m_isEnabled;
	private DockShipSlot[] m_shipSlots;

	// Optional display children (the menu art is not in the project)
	private bool m_displayFound;
	private UILabel m_playerNameLabel;
	private UILabel m_sharingStateLabel;

	public void SetSharingState(SharingState _state)
	{
		m_currentSharingState = _state;

		FindDisplay();
		if (m_sharingStateLabel)
		{
			m_sharingStateLabel.text = _state.ToString();
		}
	}

	// A slot shows once a player of the team has docked a ship in it
	public void EnablePlayerSlot(bool _enable)
	{
		m_isEnabled = _enable;
		gameObject.SetActive(_enable);
	}

	public void SetPlayerSlotName(string _name)
	{
		FindDisplay();
		if (m_playerNameLabel)
		{
			m_playerNameLabel.text = _name;
		}
	}

	private void FindDisplay()
	{
		if (!m_displayFound)
		{
			m_displayFound = true;

			Transform child = transform.Find("PlayerName");
			if (child) m_playerNameLabel = child.GetComponent<UILabel>();

			child = transform.Find("SharingState");
			if (child) m_sharingStateLabel = child.GetComponent<UILabel>();
		}
	}

	public SharingState CurrentSharingState
	{
		get { return m_currentSharingState; }
	}

	public bool IsEnabled
	{
		get { return m_isEnabled; }
	}

	// Found among the children, inactive ones too (the drone slot is hidden until the player gets a drone)
	public DockShipSlot[] ShipSlots
	{
		get
		{
			if (m_shipSlots == null)
			{
				m_shipSlots = GetComponentsInChildren<DockShipSlot>(true);
			}
			return m_shipSlots;
		}
	}
}
