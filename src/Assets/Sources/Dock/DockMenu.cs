/*
 * Drives the docking menu shown while the local player is in the carrier. It keeps one selected
 * pair of player slot and ship slot, and each frame rebuilds the action button from that ship's
 * state and the slot's sharing state. It also moves the selection with stick or W/S input and
 * counts down the drone respawn timer. Its methods are called from Dock: AddShipToDock fills
 * PlayerSlots, ShipDestroyed calls DeactivateSharing, ShowDroneSlot and DieWithADrone, and a
 * launch is handed back through DockManager.LaunchShip.
 */
using UnityEngine;

public class DockMenu : MonoBehaviour
{
	public Dock DockManager;
	
	public bool EnableDockLaunch = true;
	
	/// <summary>
	/// Awake fills these four from children PlayerSlot1 to PlayerSlot4. Index 0 holds the local
	/// player's own ships, and the other indexes hold teammates' ships, as numbered by
	/// Dock.AddShipToDock.
	/// </summary>
	DockPlayerSlot[] m_dockPlayerSlots = new DockPlayerSlot[4];

	/// <summary>
	/// A value of -1 means nothing is selected yet, so UpdateActionButton skips its work until both
	/// indexes are set.
	/// </summary>
	int m_lastSelectedDockingSlotID = -1;
	int m_lastSelectedShipSlot = -1;
	
	UIButtonClickEvent m_actionButton;
	
	ShipOverviewSmall m_shipOverview;

	CarrierOverview m_carrierOverview;
	
	ShareShipManager m_shareManager;
	
	/// <summary>
	/// Each move sets its timer to 0.5 seconds, so holding the stick steps at most one slot every
	/// half second until the axis is released.
	/// </summary>
	float m_movePreviousTimer = 0f;
	float m_moveNextTimer = 0f;
	
	/// <summary>
	/// SetSlotState sets this, and it stays set every frame while the drone countdown runs, so the
	/// remaining seconds on the button keep updating.
	/// </summary>
	bool m_forceUpdateButton = false;
	bool m_showDroneSlot = false; 
	
	/// <summary>
	/// Each drone death waits m_multiplier * m_increment seconds. The multiplier only grows while
	/// that wait is below this cap, so successive waits are 5, 10, 15, 20, 25, 30, 30 and so on.
	/// </summary>
	public float MaxTimeToWait = 25f;
	float m_currentTimeToWait = 0f;
	float m_increment = 5f;
	int m_multiplier = 1;
	bool m_axisDown;
	
	void Awake()
	{	
		m_actionButton = transform.Find("TopPanel/ActionButton").GetComponent<UIButtonClickEvent>();
		m_shipOverview = transform.Find("TopPanel/ShipOverview").GetComponent<ShipOverviewSmall>();
		
		m_carrierOverview = transform.Find("BottomPanel/CarrierOverview").GetComponent<CarrierOverview>();
		m_shareManager = GameObject.Find("SharingManager").GetComponent<ShareShipManager>();
		
		for (int i = 0; i < m_dockPlayerSlots.Length; i++)
		{
			m_dockPlayerSlots[i] = transform.Find("TopPanel/ShipSelectionPanel/PlayerSlot"+(i+1).ToString()).GetComponent<DockPlayerSlot>();
		}
	}
	
	void Start()
	{
		// The drone ship slot stays hidden until ShowDroneSlot is called.
		m_dockPlayerSlots[0].ShipSlots[(int)Ship.ShipNumber.DRONE_SHIP].gameObject.SetActive(false);
		Global.Spawn.InitDone[1] = true;
		
		// The button stays disabled until a slot has been selected.
		m_actionButton.isEnabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Outside tutorial mode this flag is forced back on every frame, so turning launching off
		// only holds in the tutorial.
		if (!Global.TutorialMode && EnableDockLaunch == false)
		{
			EnableDockLaunch = true;
		}
		
		// We check the drone respawn timer
		if (m_currentTimeToWait > 0f)
		{
			m_currentTimeToWait -= Time.deltaTime;
		}
		else
		{
			// Once the countdown has run out, the local drone slot is set back to AVAILABLE on
			// every frame.
			m_dockPlayerSlots[0].ShipSlots[(int)Ship.ShipNumber.DRONE_SHIP].CurrentShipStates = DockShipSlot.ShipStates.AVAILABLE;
		}

		UpdateActionButton();
		
		if (Global.GameStarted) UpdateAxisNavigation();
		
		UpdateCarrierDisplay();
		
		UpdateWaitingScreen();
	}
	
	void UpdateCarrierDisplay()
	{
		if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
		{
			int displayedCarrierTeam = m_carrierOverview.CurrentDisplayedCarrierTeam;
			// Alt swaps the view between teams: team 1 shows team 2, and any other value shows
			// team 1.
			m_carrierOverview.SetDisplayedCarrier(ConnectedShipList.GetCarrierByTeam(displayedCarrierTeam==1?2:1));
		}
		
		// A value of -1 means no carrier is shown yet, so it falls back to the local player's
		// team.
		if (m_carrierOverview.CurrentDisplayedCarrierTeam == -1)
		{
			m_carrierOverview.SetDisplayedCarrier(ConnectedShipList.GetCarrierByTeam(ConnectedShipList.LocalPlayer.TeamID));
		}
	}
	
	void UpdateActionButton()
	{
		// Careful, do not use "m_dockPlayerSlots[m_lastDispatchingSlotID].IsEnabled" 
		// since some slots could be empty because of sharing system
		if (m_forceUpdateButton || m_lastSelectedDockingSlotID != -1 && m_lastSelectedShipSlot != -1)
		{
			// The enabled state and the text are set on their own. A button that is disabled, for
			// example before the game starts, can still read "Launch".
			m_actionButton.isEnabled = EnableDockLaunch && m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].IsShipAvailable && Global.GameStarted;
			
			DockShipSlot.ShipStates shipState = m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].CurrentShipStates;
			
			string buttonText = string.Empty;
			switch (shipState)
			{
				case DockShipSlot.ShipStates.AVAILABLE:
					if (m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState == DockPlayerSlot.SharingState.ACCEPTED)
					{
						buttonText = "Launch";
					}
					else if (m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState == DockPlayerSlot.SharingState.ASK)
					{
						buttonText = "Request Sharing";
					}
					else if (m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState == DockPlayerSlot.SharingState.PENDING_ACCEPT || 
							 m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState == DockPlayerSlot.SharingState.PENDING_SENT)
					{
						buttonText = "Pending request...";
					}
					else if (m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState == DockPlayerSlot.SharingState.RESTRICTED)
					{
						buttonText = "Restricted"; 
					}
				break;
				
				case DockShipSlot.ShipStates.SORTIED:
					buttonText = "Sortied";
				break;
				
				case DockShipSlot.ShipStates.WRECKED:
					buttonText = "Wrecked";
				break;
					
				case DockShipSlot.ShipStates.DRONE_TIMER:
					// The countdown is shown as whole seconds in two digits, so 7.3 seconds left
					// reads "07".
					buttonText = string.Format("{0:00}", m_currentTimeToWait);
				break;
				
				case DockShipSlot.ShipStates.RESTRICTED :
                    buttonText = "Restricted";
				break;
			}
			
			m_actionButton.Text = buttonText;
			
			m_forceUpdateButton = false;
			
			if (m_currentTimeToWait > 0f) m_forceUpdateButton = true;
		}
	}
	
	void UpdateWaitingScreen()
	{
	}
	
	void UpdateMessage()
	{
	}
	
	void UpdateAxisNavigation()
	{	
		// We check if the player has released the axis after using them
		if (!m_axisDown && (Mathf.Abs(Input.GetAxis("JoystickDown")) >= 0.5f || Mathf.Abs(Input.GetAxis("JoystickUp")) >= 0.5f || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.S))) m_axisDown = true;
		else if (m_axisDown && (Mathf.Abs(Input.GetAxis("JoystickDown")) < 0.5f || Mathf.Abs(Input.GetAxis("JoystickUp")) < 0.5f || Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.S)))
		{
			 m_axisDown = false;
			 m_movePreviousTimer = 0f;
			 m_moveNextTimer = 0f;
		}
		
		// OK, if the player has released the axis, we can use axis again!
		if (m_movePreviousTimer > 0f) m_movePreviousTimer -= Time.deltaTime;
		if (m_moveNextTimer > 0f) m_moveNextTimer -= Time.deltaTime; 
		
		// Up is checked before down, so only one move happens per frame.
		if ((Input.GetAxis("JoystickUp") >= 0.5f || Input.GetKeyDown(KeyCode.W)) && m_movePreviousTimer <= 0f)
		{
			GetPreviousShipSlot();
		}
		else if ((Input.GetAxis("JoystickDown") >= 0.5f || Input.GetKeyDown(KeyCode.S)) && m_moveNextTimer <= 0f)
		{
			GetNextShipSlot();
		}
		
		
		if (ControlsInput.StartPressed())
		{
			if (m_actionButton.isEnabled)
				m_actionButton.Activate();
		}
	}
	
	/// <summary>
	/// Moves the selection one ship slot back. From ship slot 0 it goes to the last ship slot of
	/// the player slot before. From player slot 0 it wraps to the last enabled player slot.
	/// </summary>
	void GetPreviousShipSlot()
	{	
		m_movePreviousTimer = 0.5f;
		
		int currentShipSlot = m_lastSelectedShipSlot;
		int currentDockingSlot = m_lastSelectedDockingSlotID;
		
		m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].SelectSlot(false);
		
		
		if (m_lastSelectedShipSlot > 0)
		{
			// We're in the same player slot
			currentShipSlot--;
		}
		else
		{
			// We're in the previous player slot
			currentDockingSlot--;
			
			// We don't want to loop back to the first slot
			if (currentDockingSlot < 0)
			{
				// Example: if slots 0 and 1 are enabled and slot 2 is not, the loop stops at i = 2
				// and picks 1. If every slot is enabled, it stays at 3.
				currentDockingSlot = m_dockPlayerSlots.Length - 1;
				// We try to find the last accessible slot, ie, the number of players in game
				// We suppose that every slot inside the number of players in game IS enabled, since they joining sequentially
				for (int i = 1; i < m_dockPlayerSlots.Length; i++)
				{
					if (m_dockPlayerSlots[i].IsEnabled == false) 
					{
						// we don't set -1 directly because we only want the LAST enable slot
						currentDockingSlot = i-1; 
						// Setting i past the end ends the loop at the first disabled slot.
						i = m_dockPlayerSlots.Length;
					}
				}
			}
			
			// If we are in Main DockPlayerSlot, we have to select the last ship slot
			// We have to choose the last displayed shipslot, do to this, we check if the drone is enabled or not
			// same if we are in other player slot, we need to select the propper ship slot
			currentShipSlot = (currentDockingSlot == 0 && m_showDroneSlot) ? 2 : 1;
		}
		
		SelectShipSlot(currentDockingSlot, currentShipSlot);
	}
	
	void GetNextShipSlot()
	{
		m_moveNextTimer = 0.5f;
		
		int currentShipSlot = m_lastSelectedShipSlot;
		int currentDockingSlot = m_lastSelectedDockingSlotID;
		
		m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].SelectSlot(false);
		
		// The local slot has its last index at 1, or at 2 once the drone is shown, and teammate
		// slots end at 1. Example: player slot 0, ship slot 1, drone hidden leads to player slot
		// 1, ship slot 0.
		if ((m_lastSelectedDockingSlotID == 0 && m_lastSelectedShipSlot < (!m_showDroneSlot  ? 1 : 2)) || (m_lastSelectedDockingSlotID > 0 && m_lastSelectedShipSlot < 1))
		{
			// We're in the same dock slot
			currentShipSlot++;
		}
		else if ((m_lastSelectedDockingSlotID == 0 && (!m_showDroneSlot || m_lastSelectedShipSlot == 2)) || (m_lastSelectedDockingSlotID > 0 && m_lastSelectedShipSlot == 1))
		{
			// We're in the next dock slot
			currentDockingSlot++;
			
			// After the last enabled slot we go back to the first one
			if (currentDockingSlot > 3 || m_dockPlayerSlots[currentDockingSlot].IsEnabled == false) currentDockingSlot = 0;
			currentShipSlot = 0;
		}
		
		SelectShipSlot(currentDockingSlot, currentShipSlot);
	}
	
	public void SetLaunchedShip(int _dockingSlot, int _shipSlot)
	{
	}
	
	/// <summary>
	/// Puts the drone slot into its countdown state and starts the growing wait. Update sets the
	/// slot back to AVAILABLE when the wait reaches zero.
	/// </summary>
	public void DieWithADrone()
	{
		m_dockPlayerSlots[0].ShipSlots[(int)Ship.ShipNumber.DRONE_SHIP].CurrentShipStates = DockShipSlot.ShipStates.DRONE_TIMER;
		m_currentTimeToWait = m_multiplier * m_increment;
		// Constantly raise the death timer
		if (m_currentTimeToWait < MaxTimeToWait)
			m_multiplier++;
		
	}
	
	public void ShowMessage(bool _show, string _message = "")
	{
	}
	
	/// <summary>
	/// Records the launched slot as the current selection, then hands that slot's ship to
	/// Dock.LaunchShip, which sends the docked state and hides the menu.
	/// </summary>
	public void LaunchShip(int _dockingSlot, int _shipSlot)
	{
		m_lastSelectedDockingSlotID = _dockingSlot;
		m_lastSelectedShipSlot = _shipSlot;

		DockManager.LaunchShip(m_dockPlayerSlots[_dockingSlot].ShipSlots[_shipSlot].PlayerShip);
	}
	
	/// <summary>
	/// Does nothing when the same slot is selected again. Otherwise it deselects the old slot,
	/// selects the new one and points the overview at its ship.
	/// </summary>
	public void SelectShipSlot(int _dockingSlot, int _shipSlot, bool _updateLastLaunched = false)
	{
		if (m_lastSelectedDockingSlotID != _dockingSlot || m_lastSelectedShipSlot != _shipSlot)
		{
			if (m_lastSelectedDockingSlotID != -1 && m_lastSelectedShipSlot != -1)
			{
				m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].SelectSlot(false);
			}
			
			m_lastSelectedDockingSlotID = _dockingSlot;
			m_lastSelectedShipSlot = _shipSlot;
			
			m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].SelectSlot(true);
		
			m_shipOverview.Init(m_dockPlayerSlots[_dockingSlot].ShipSlots[_shipSlot].PlayerShip);
		}
	}
	
	public void SetSlotState (int _dockingSlotID, DockPlayerSlot.SharingState _slotState)
	{
		m_dockPlayerSlots[_dockingSlotID].SetSharingState(_slotState);
		// Refreshes the button text on the next Update, so the new sharing state shows.
		m_forceUpdateButton = true;
	}

	public void SetShipVisualToOverview(int _shipID, int _dockingSlot, Transform _visual)
	{
		_visual.parent = m_shipOverview.ShipVisualHolder;
		_visual.ResetLocal(true);

		// The first ship of the local slot arriving makes the first selection, which lets the
		// action button start updating.
		if (_shipID == 0 && _dockingSlot == 0)
		{
			SelectShipSlot(0, 0);
		}
	}
	
	public DockPlayerSlot[] PlayerSlots
	{
		get { return m_dockPlayerSlots; }
		set { m_dockPlayerSlots = value; }
	}

	/// <summary>
	/// Every ship slot, the local ones included, is set to RESTRICTED. Teammate player slots also
	/// get the RESTRICTED sharing state. Dock calls this when the drone becomes available.
	/// </summary>
	public void DeactivateSharing()
	{
		for (int i = 0; i < m_dockPlayerSlots.Length; i++)
		{
			for (int j = 0; j < m_dockPlayerSlots[i].ShipSlots.Length; j++)
			{ 
				m_dockPlayerSlots[i].ShipSlots[j].CurrentShipStates = DockShipSlot.ShipStates.RESTRICTED;
			}
			if (i != 0) m_dockPlayerSlots[i].SetSharingState(DockPlayerSlot.SharingState.RESTRICTED);
		}
	}

	public void ShowDroneSlot()
	{
		m_showDroneSlot = true;
		m_dockPlayerSlots[0].ShipSlots[(int)Ship.ShipNumber.DRONE_SHIP].gameObject.SetActive(true);
	}
	
	void OnDisabled()
	{
	}

	/// <summary>
	/// Acts on the selected player slot's sharing state. ACCEPTED launches only an AVAILABLE ship,
	/// and ASK sends a sharing request for that player slot. Any other state does nothing.
	/// </summary>
	void OnActionButtonPressed()
	{
		DockPlayerSlot.SharingState state = m_dockPlayerSlots[m_lastSelectedDockingSlotID].CurrentSharingState;
		switch (state)
		{
			case DockPlayerSlot.SharingState.ACCEPTED :
				if (m_dockPlayerSlots[m_lastSelectedDockingSlotID].ShipSlots[m_lastSelectedShipSlot].CurrentShipStates == DockShipSlot.ShipStates.AVAILABLE)
				{
					LaunchShip(m_lastSelectedDockingSlotID, m_lastSelectedShipSlot);
				}
			break;
			case DockPlayerSlot.SharingState.ASK :
				m_shareManager.SendSharingRequest(m_lastSelectedDockingSlotID);
			break;
		}
	}

}
