/*
 * Acts as a clickable lobby slot showing a player's name, ready checkbox and two ship dropdowns.
 * SetSlot binds a PlayerSystem and fills the dropdowns from its hangar ships; ResetSlot returns
 * the slot to the empty "Available" state. Each frame, Update enables controls only in the local
 * player's own slot while not ready. It also watches both dropdowns, swaps them when the same ship
 * is picked twice, and on any change writes zero-based choices to the PlayerSystem and sends them
 * to other clients by RPC. Clicking requests this slot, through the master client when this client
 * is not the master.
 */
using UnityEngine;

public class LobbySlot : UIButtonClickEvent 
{
	public int SlotID;

	public const string LOBBY_SLOT_DEFAULT_NAME = "Available";

	private LobbySystem m_lobby;

	private UILabel m_slotNameLabel;

	private UIPopupList m_ship1Popup;
	private UIPopupList m_ship2Popup;

	/// <summary>
	/// These are dropdown indexes where 0 is the "Choose Ship" entry. The PlayerSystem stores the
	/// index minus one, so -1 there means no ship.
	/// </summary>
	private int m_lastSelectedShip1 = -1;
	private int m_lastSelectedShip2 = -1;

	private UICheckbox m_checkBox;

	private bool m_isReady;

	private bool m_selectedShipChanged;

	[SerializeField]
	private Texture m_hostIcon;
	[SerializeField]
	private Texture m_normalIcon;

	private PlayerSystem m_playerSystem;

	/// <summary>
	/// Writes are ignored when there is no checkbox or when the slot's owner is the master client;
	/// the host's box is set in SetSlot instead.
	/// </summary>
	public bool PlayerIsReady
	{
		set 
		{ 
			if (m_checkBox)
			{
				if (m_playerSystem == null || !m_playerSystem.TheOwner.isMasterClient)
				{
					m_checkBox.isChecked = value;
					m_isReady = value;
				}
			}
		}
		get { return m_isReady; }
	}

	public PlayerSystem SlotPlayerSystem
	{
		get { return m_playerSystem; }
		set { m_playerSystem = value; }
	}

	public string Name
	{
		get { return m_slotNameLabel.text; }
		set { m_slotNameLabel.text = value; }
	}

	private void Awake()
	{
		base.Awake();
		m_slotNameLabel = transform.Find("SlotName").GetComponent<UILabel>();

		m_ship1Popup = transform.Find("Ship1").GetComponent<UIPopupList>();
		m_ship1Popup.gameObject.SetActive(false);
		m_ship2Popup = transform.Find("Ship2").GetComponent<UIPopupList>();
		m_ship2Popup.gameObject.SetActive(false);
		m_checkBox = GetComponentInChildren<UICheckbox>();
	}

	private void Start()
	{
		base.Start();

		m_lobby = Global.Lobby;
	}
	
	protected void Update() 
	{
		base.Update();

		if (m_playerSystem && m_playerSystem.TheOwner == PhotonNetwork.player)
		{
			// While ready, the slot button and both dropdowns are locked. Each is only written
			// when its state differs.
			if (m_button.isEnabled != !m_isReady)
			{
				m_button.isEnabled = !m_isReady;
			}
			if (m_ship1Popup.collider.enabled != !m_isReady)
			{
				m_ship1Popup.collider.enabled = !m_isReady;
			} 
			if (m_ship2Popup.collider.enabled != !m_isReady)
			{
				m_ship2Popup.collider.enabled = !m_isReady;
			}

			// In the local player's slot, the ready box is clickable only for a non-master client.
			// In other players' slots it is always disabled.
			if (!PhotonNetwork.isMasterClient && !m_checkBox.collider.enabled)
			{
				m_checkBox.collider.enabled = true;
			} else if (PhotonNetwork.isMasterClient && m_checkBox.collider.enabled)
			{
				m_checkBox.collider.enabled = false;
			}
		} else 
		{
			if (m_checkBox.collider.enabled)
			{
				m_checkBox.collider.enabled = false;
			}
		}

		if (m_playerSystem != null)
		{
			int selectedIndex = m_ship1Popup.GetSelectedIndex();
			if (m_lastSelectedShip1 != selectedIndex)
			{
				m_selectedShipChanged = true;
				// Picking the ship already in the other dropdown swaps the two instead. Example:
				// ship1 2 and ship2 3, then ship1 set to 3, gives ship1 3 and ship2 2.
				if (selectedIndex != 0 && selectedIndex == m_lastSelectedShip2) //Don't permute with unselected pick
				{
					PermuteShips();
				} else
				{
					m_lastSelectedShip1 = selectedIndex;
				}
			}

			selectedIndex = m_ship2Popup.GetSelectedIndex();
			if (m_lastSelectedShip2 != selectedIndex)
			{
				m_selectedShipChanged = true;
				if (selectedIndex != 0 && selectedIndex == m_lastSelectedShip1) //Don't permute with unselected pick
				{
					PermuteShips();
				} else
				{
					m_lastSelectedShip2 = selectedIndex;
				}
			}
			if (m_selectedShipChanged)
			{
				m_selectedShipChanged = false;

				// Example: dropdown indexes 0 and 2 store and send -1 and 1. The RPC only reaches
				// other clients, so the local copy is written here first.
				m_playerSystem.ChosenShipsIndex[0] = m_lastSelectedShip1 - 1;
				m_playerSystem.ChosenShipsIndex[1] = m_lastSelectedShip2 - 1;

				m_playerSystem.photonView.RPC("SyncChosenShips",PhotonTargets.Others, m_lastSelectedShip1 - 1, m_lastSelectedShip2 - 1);
			}
		}
	}

	private void PermuteShips()
	{
		int lastVal = m_lastSelectedShip1;
		m_lastSelectedShip1 = m_lastSelectedShip2;
		m_ship1Popup.SetSelectedIndex(m_lastSelectedShip1);

		m_lastSelectedShip2 = lastVal;
		m_ship2Popup.SetSelectedIndex(m_lastSelectedShip2);
	}

	public void ResetSlot()
	{
		m_slotNameLabel.text = LOBBY_SLOT_DEFAULT_NAME;
		m_button.isEnabled = true;

		// The checkbox sprite is chosen by the texture asset's name.
		m_checkBox.checkSprite.spriteName = m_normalIcon.name;

		SlotPlayerSystem = null;

		PlayerIsReady = false;
		m_ship1Popup.gameObject.SetActive(false);
		m_ship2Popup.gameObject.SetActive(false);
	}

	public void SetSlot(PlayerSystem _player)
	{
		string labelString = _player.PlayerName;
		// An owner whose IsDev custom property equals "True" has their name wrapped in NGUI colour
		// markup.
		if (_player != null && _player.TheOwner.customProperties.ContainsKey("IsDev"))
		{
			if( _player.TheOwner.customProperties["IsDev"].ToString() == true.ToString())
			{
				labelString = "[00ccff]" + labelString + "[-]";
			}
		}
		m_slotNameLabel.text = labelString;

		if (_player.TheOwner.isMasterClient)
		{		
			m_checkBox.checkSprite.spriteName = m_hostIcon.name;
			m_checkBox.isChecked = true;
		}

		m_button.isEnabled = false;

		m_playerSystem = _player;

		SyncChosenShip();
		m_ship1Popup.gameObject.SetActive(true);
		// The dropdowns are interactive only in the local player's own slot.
		m_ship1Popup.collider.enabled = _player.TheOwner == PhotonNetwork.player;
		m_ship2Popup.gameObject.SetActive(true);
		m_ship2Popup.collider.enabled = _player.TheOwner == PhotonNetwork.player;
	}

	public void SyncChosenShip()
	{
		// Both lists are rebuilt, and the stored choices plus one are restored. The last-selected
		// values are updated with them, so Update sees no change and sends no RPC.
		FillShipList();

		m_lastSelectedShip1 = m_playerSystem.ChosenShipsIndex[0] + 1;
		m_ship1Popup.SetSelectedIndex(m_lastSelectedShip1);

		m_lastSelectedShip2 = m_playerSystem.ChosenShipsIndex[1] + 1;
		m_ship2Popup.SetSelectedIndex(m_lastSelectedShip2);
	}

	private void FillShipList()
	{
		m_ship1Popup.items.Clear();
		m_ship2Popup.items.Clear();

		m_ship1Popup.items.Add ("Choose Ship 1");
		m_ship2Popup.items.Add ("Choose Ship 2");

		for (int i = 0; i < m_playerSystem.PlayerShipsHangar.Count; i++) 
		{
			// Each ship is tinted by its species colour in NGUI markup; dropdown index i + 1 maps
			// to hangar ship i.
			m_ship1Popup.items.Add ("[" + Global.HangarMenu.SpecieColor [m_playerSystem.PlayerShipsHangar [i].SpecieID].ToHex() + "]" + m_playerSystem.PlayerShipsHangar [i].Name);
			m_ship2Popup.items.Add ("[" + Global.HangarMenu.SpecieColor [m_playerSystem.PlayerShipsHangar [i].SpecieID].ToHex() + "]" + m_playerSystem.PlayerShipsHangar [i].Name);
		}
	}

	protected override void OnClick ()
	{
		base.OnClick();

		if (m_lobby && m_lobby.LocalPlayerSystem != null)
		{
			// A non-master client asks the master by RPC, and only while not ready; the master
			// handles its own request directly.
			if (PhotonNetwork.isNonMasterClientInRoom)
			{
				if (!m_lobby.LocalPlayerSystem.IsReady)
				{
					m_lobby.photonView.RPC("RequestPlayerSlot", PhotonTargets.MasterClient, m_lobby.LocalPlayerSystem.TheOwner, SlotID);
				} else 
				{
					m_lobby.ShowMessage("You can't change slot position if you are ready.", Color.yellow);
				}
			} else
			{
				m_lobby.RequestPlayerSlot(m_lobby.LocalPlayerSystem.TheOwner, SlotID);
			}
		} else 
		{
			Debug.Log ("Local PlayerSystem Not Initialized Yet");
		}
	}
}
