using UnityEngine;

public class Dock : Photon.MonoBehaviour
{
	/// <summary>
	/// Total Nb ships
	/// </summary>
	public int TotalShips;
	/// <summary>
	/// the const number of death before the drone
	/// </summary>
	public const int NB_DEATH_BEFORE_DRONE = 2;	
	/// <summary>
	/// Const of Player Ship Number
	/// </summary>
	public const int NbShipsPerPlayer  = 3; 
		
	private Ship[] m_shipsPlayer;
	/// <summary>
	/// reference on the carrier
	/// </summary>
	Carrier m_carrier;
	/// <summary>
	/// reference on the docking menu
	/// </summary>
	DockMenu m_dockMenu;
	private bool m_showDocking = true; 
	
	void Awake()
	{
		TotalShips = Global.MAX_PLAYER_TEAM * NbShipsPerPlayer;	
		m_shipsPlayer = new Ship[TotalShips];
	}
	
	// Use this for initialization
	void Start ()
	{
		m_dockMenu = Global.HudCamera.DockMenuObj;
		m_dockMenu.DockManager = this;	
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// first time it update, menu doesn't show
		// need to find the carrier to show the menu
		if (m_carrier == null)
		{
			GameObject carrier = GameObject.Find("Carrier"+Global.LocalPlayerSystem.TeamID);
			
			if (carrier)
			{
				m_carrier = carrier.GetComponent<Carrier>();
				ShowMenu(true);
			}
		}
	}
	
	/// <summary>
	/// Adds the ship to dock.
	/// </summary>
	/// <param name='_ship'>
	/// _ship.
	/// </param>
	public int AddShipToDock(Ship _ship)
	{
		int playerSlot = 0;
		if (_ship.TheOwner != PhotonNetwork.player)
		{
			playerSlot = 1; // the local player occupies the first slot, so we start incrementing at 1
			for (int i = 0; i < Global.Lobby.ConnectedPlayerCount; i++)
			{
				PlayerSystem player = Global.Lobby.ConnectedPlayers[i];
				if (player != null && player.TheOwner != PhotonNetwork.player && player.TeamID == _ship.TargetObj.ServerTeam && player.LobbySlot < _ship.OwnerPlayerSystem.LobbySlot && _ship.TheOwner != player.TheOwner)
				{	
					playerSlot += 1;
				}
				
			}
		}
		else
		{
			m_dockMenu.PlayerSlots[playerSlot].SetSharingState(DockPlayerSlot.SharingState.ACCEPTED);
		}
		
		m_shipsPlayer[(playerSlot*NbShipsPerPlayer)+(int)_ship.ShipID] = _ship;
		
		m_dockMenu.PlayerSlots[playerSlot].EnablePlayerSlot(true);
		// drone only shows on main DockPlayerSlot
		if (_ship.ShipID != Ship.ShipNumber.DRONE_SHIP || playerSlot == 0)
			m_dockMenu.PlayerSlots[playerSlot].ShipSlots[(int)_ship.ShipID].InitShipSlot(_ship);
		
		 return playerSlot;
	}
	
	/// <summary>
	/// Owner want to dock.
	/// </summary>
	/// <param name='_ship'>
	/// _ship.
	/// </param>
	public void DockingRequest(Ship _ship)
	{
		ShowMenu(true);
		_ship.photonView.RPC("SendDockedState", PhotonTargets.All, true, null);
		m_carrier.EnableHangarCamera(true);
	}
	
	/// <summary>
	/// Ship is destroyed.
	/// </summary>
	/// <param name='_ship'>
	/// _ship.
	/// </param>
	public void ShipDestroyed(Ship _ship)
	{
        if (ConnectedShipList.LocalPlayer.PlayerCurrentShip == _ship && _ship.IsLocalPlayer)
        {
            DockingRequest(_ship);
    		ConnectedShipList.LocalPlayer.NbDestroyedShips++;
            // If we lost 2 ship, we have a drone
            if (ConnectedShipList.LocalPlayer.NbDestroyedShips == NB_DEATH_BEFORE_DRONE)
            {
                m_dockMenu.DeactivateSharing();
                m_dockMenu.ShowDroneSlot();
            }
        }
		
		if (_ship.ShipID != Ship.ShipNumber.DRONE_SHIP)
		{
			int altID = (_ship.ShipID == Ship.ShipNumber.FIRST_SHIP) ? (int)Ship.ShipNumber.SECOND_SHIP : (int)Ship.ShipNumber.FIRST_SHIP;
			PlayerSystem player = _ship.OwnerPlayerSystem;
			Ship altShip = player.PlayerShips[player.ChosenShipsIndex[altID]];
			if (!altShip.TargetObj.IsTargetDestroyed)
			{
				Debug.Log("Player " +  player.PlayerName + " " + altShip.ShipName + "'s regenerates faster since it is his last ship.");
				altShip.ShipShieldGenerator.ActivateLastShipAliveBonus();
			}
			// We deactivate the component so the player cannot use this ship anymore
			_ship.enabled = false;
		}
		else if (ConnectedShipList.LocalPlayer.PlayerCurrentShip == _ship && _ship.IsLocalPlayer)
		{
			ResetAmmo(_ship, true);
			
			m_dockMenu.DieWithADrone();
			// We get the drone back, so the time out is over
            if (PhotonNetwork.isMasterClient)
            {
				_ship.SendReviveRequest();
            }
            else
            {
                _ship.photonView.RPC("SendReviveRequest", PhotonTargets.MasterClient);
            }
		}
		
	}
	
	/// <summary>
	/// Resets the ammo.
	/// </summary>
	/// <param name='_ship'>
	/// _ship.
	/// </param>
	/// <param name='_forceReset'>
	/// _force reset.
	/// </param>
	public void ResetAmmo (Ship _ship, bool _forceReset = false)
	{
		Debug.Log("Ammo refilled for ship: "+_ship.ShipName+" /"+_ship.transform.name);
		if (_ship.PrimaryWeapon)
		if (_forceReset || _ship.PrimaryWeapon.AmmoCount < (int)(_ship.PrimaryWeapon.MaxAmmo * m_carrier.MaxAmmoRefilRatio))
		{
			_ship.PrimaryWeapon.MountedFS.IsEmptyAmmo = false;
			_ship.PrimaryWeapon.AmmoCount = (int)(_ship.PrimaryWeapon.MaxAmmo * m_carrier.MaxAmmoRefilRatio);
			
		}
		
		if (_ship.WingWeapons[0])
		if (_forceReset || _ship.WingWeapons[0].AmmoCount < (int)(_ship.WingWeapons[0].MaxAmmo * m_carrier.MaxAmmoRefilRatio))
		{
			_ship.WingWeapons[0].MountedFS.IsEmptyAmmo = false;
			_ship.WingWeapons[0].AmmoCount = (int)(_ship.WingWeapons[0].MaxAmmo * m_carrier.MaxAmmoRefilRatio);
			
		}
		
		if (_ship.WingWeapons[1])
		if (_forceReset || _ship.WingWeapons[1].AmmoCount < (int)(_ship.WingWeapons[1].MaxAmmo * m_carrier.MaxAmmoRefilRatio))
		{
			_ship.WingWeapons[1].MountedFS.IsEmptyAmmo = false;
			_ship.WingWeapons[1].AmmoCount = (int)(_ship.WingWeapons[1].MaxAmmo * m_carrier.MaxAmmoRefilRatio);
		}
	}
	
	/// <summary>
	/// Launchs the ship.
	/// </summary>
	/// <param name='_ship'>
	/// _ship.
	/// </param>
	public void LaunchShip(Ship _ship)
	{
        Ship lastShip = ConnectedShipList.LocalPlayer.PlayerCurrentShip = _ship;
		lastShip.photonView.RPC("SendDockedState", PhotonTargets.All, false, ConnectedShipList.LocalPlayer.TheOwner);
        lastShip.TargetObj.UnControlable = false;
		ResetAmmo(lastShip);
		ShowMenu(false);
	}
	
	void ShowMenu(bool _show)
	{
		m_showDocking = _show;
        Global.HudCamera.Hud.GamePlayChat.SetIsInDock(_show);
		NetworkLoadLevel.SetFocusOnGame(!_show);

		if (_show) Global.HudCamera.DisplayDockingBay();
		else Global.HudCamera.DisplayHud();
		
		if (!_show)
		{
			Global.LocalPlayerSystem.PlayerShipControls.UpdateMousStickIndicator();
		}
	}

	/// <summary>
	/// Gets a value indicating whether the dock menu is shown.
	/// </summary>
	/// <value>
	/// <c>true</c> if show docking; otherwise, <c>false</c>.
	/// </value>
	public bool ShowDocking
	{
		get { return m_showDocking; }
	}
	
	/// <summary>
	/// Gets the Photon player associated to the docking slot passed in argument
	/// </summary>
	/// <returns>
	/// Photon Player associated, or null if no player remains in this slot
	/// </returns>
	/// <param name='_dockingSlot'>
	/// Docking slot.
	/// </param>
	public PhotonPlayer GetOwnerFromDockingSlot(int _dockingSlot)
	{
		return (m_shipsPlayer[_dockingSlot*NbShipsPerPlayer] != null) ? m_shipsPlayer[_dockingSlot*NbShipsPerPlayer].TheOwner : null;
	}
	
	/// <summary>
	/// Gets the docking slot from photon player.
	/// </summary>
	/// <returns>
	/// The docking slot from photon player.
	/// </returns>
	/// <param name='_player'>
	/// _player.
	/// </param>
	public int GetDockingSlotFromPhotonPlayer(PhotonPlayer _player)
	{
		for (var i = 1; i < m_dockMenu.PlayerSlots.Length; i++)
		{
			if (m_shipsPlayer[i*NbShipsPerPlayer] && m_shipsPlayer[i*NbShipsPerPlayer].TheOwner == _player)
				return i;
		}
		return -1;
		
	}
	
}
