using UnityEngine;

// One ship of a player slot in the dock menu (ShipSlots[(int)Ship.ShipNumber]): the ship it holds, its state and
// whether it is the selected slot. The dock menu sets the drone timer and the restrictions; the slot follows its
// ship out of the dock (SORTIED) and to its end (WRECKED: a destroyed first or second ship is not used again).
public class DockShipSlot : MonoBehaviour
{
	public enum ShipStates { AVAILABLE, DRONE_TIMER, RESTRICTED, SORTIED, WRECKED }

	private Ship m_playerShip;
	private ShipStates m_currentShipState = ShipStates.RESTRICTED;	// no ship yet

	// Optional display children (the menu art is not in the project)
	private bool m_displayFound;
	private UILabel m_shipNameLabel;
	private UILabel m_stateLabel;
	private GameObject m_selection;

	void Update()
	{
		if (m_playerShip == null || m_currentShipState == ShipStates.RESTRICTED || m_currentShipState == ShipStates.DRONE_TIMER)
		{
			return;
		}

		bool wrecked = m_playerShip.ShipID != Ship.ShipNumber.DRONE_SHIP &&
		               (!m_playerShip.enabled || (m_playerShip.TargetObj && m_playerShip.TargetObj.IsTargetDestroyed));

		if (wrecked)
		{
			CurrentShipStates = ShipStates.WRECKED;
		}
		else if (!m_playerShip.Docked)
		{
			CurrentShipStates = ShipStates.SORTIED;
		}
		else
		{
			CurrentShipStates = ShipStates.AVAILABLE;
		}
	}

	public void InitShipSlot(Ship _ship)
	{
		m_playerShip = _ship;
		CurrentShipStates = ShipStates.AVAILABLE;

		FindDisplay();
		if (m_shipNameLabel)
		{
			m_shipNameLabel.text = _ship.ShipName;
		}
	}

	public void SelectSlot(bool _selected)
	{
		FindDisplay();
		if (m_selection)
		{
			m_selection.SetActive(_selected);
		}
	}

	private void FindDisplay()
	{
		if (!m_displayFound)
		{
			m_displayFound = true;

			Transform child = transform.Find("ShipName");
			if (child) m_shipNameLabel = child.GetComponent<UILabel>();

			child = transform.Find("State");
			if (child) m_stateLabel = child.GetComponent<UILabel>();

			child = transform.Find("Selection");
			if (child) m_selection = child.gameObject;
		}
	}

	public ShipStates CurrentShipStates
	{
		get { return m_currentShipState; }
		set
		{
			if (m_currentShipState != value)
			{
				m_currentShipState = value;

				FindDisplay();
				if (m_stateLabel)
				{
					m_stateLabel.text = value.ToString();
				}
			}
		}
	}

	// Its ship can be launched
	public bool IsShipAvailable
	{
		get { return m_currentShipState == ShipStates.AVAILABLE && m_playerShip != null; }
	}

	public Ship PlayerShip
	{
		get { return m_playerShip; }
	}
}
