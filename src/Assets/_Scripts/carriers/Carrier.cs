/*
 * Represents one team's carrier in a networked match. The master client spawns the carrier's nine
 * parts and its perimeter turrets over the network, tracks how many parts are alive, and ends the
 * game when none remain. Update moves through three phases: setup, then waiting until every part
 * is initialized and every turret is registered, then running. When the wait ends, Update lowers
 * the Global.Spawn.CarrierToInit count that Awake raised. Sabotage and boost methods change ratios
 * or send RPCs on the master and show HUD alerts on clients. SetCarrier assigns the team, layers
 * and visuals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class Carrier : Photon.MonoBehaviour
{
  public const string PATH_CARRIER_PARTS_PREFAB = "_Carriers/";

	/// <summary>
	/// Indexed by team ID minus one, so team 1 uses the first entry and team 2 the second.
	/// SetCarrier rejects IDs outside this range.
	/// </summary>
	public static int[]  HangarShieldLayersID = new int[2]{ 13, 14 };
	public static int[]  CoreDoreLayersID = new int[2]{ 26, 27 };

  /// <summary>
  /// Values 0 to 8 index m_carrierParts and CarrierPartsPrefab. COUNT equals 9, the size of both
  /// arrays.
  /// </summary>
  public enum CarrierPartID
  {
    HULL,
    RADAR,
    CORE,
    AMMO_WAREHOUSE,
    SHIELD_GENERATOR,
    MAIN_DECK,
    COM_TOWER,
    CANNON_BATTERY,
    SUPPORT_POWERSOURCE,
    COUNT
  }

	public Transform[] CarrierPartsPrefab       = new Transform[9];
  public Vector3[]   m_cannonBatteryTargetPoints;

  public GameObject  CarrierTurretsHolder;
  public Transform   CarrierTurretsPrefab;
  /// <summary>
  /// Sized in Awake from the turret placeholders. It is filled by InitCarrierTurrets on the master
  /// and by SetTurret on other clients.
  /// </summary>
  protected PerimeterTurret[]       m_carrierTurrets;      // Turrets
  /// <summary>
  /// Incremented by every SetTurret call. Update keeps waiting until it equals the turret array
  /// length.
  /// </summary>
  protected int                     m_nbTurretsRetrieved;

  public GameObject CoreAccessShieldsHolder;
      
  public GameObject CoreAccessDoorsHolder;

  public GameObject HangarAccessShield;

	protected CarrierPart[]  m_carrierParts    = new CarrierPart[9];

  public int      TeamID                    = -1;

  public float    MaxAmmoRefilRatio         = 1f;

  public float    DamageReceivedRatio       = 1f;
  public float    CarrierPartRegenRatio     = 1f;
  public float    GunshipRegenRatio         = 1f;

  public float    SabotageForceFieldsTime         = 30f;
  public float    SabotageDisableTurretsTime      = 25f;
  public float    SabotageDecreasePartRegenTime   = 15f;
  public float    SabotageReducedPartRegenRatio   = 0.5f;

  public float    CommandBoostTurretsTime         = 15f;
  public float    TurretBoostedModifier           = 2f;

  public float    CommandBoostPartRegenTime       = 10f;
  public float    CommandBoostPartRegenRatio      = 2f;

  public float    CommandBoostGunshipRegenTime    = 15f;
  public float    CommandBoostedGunshipRegenRatio = 2f;

  
  

  public string                 Name;
  private IndicatorDisplay      m_indicatorDisplay;
  /// <summary>
  /// Pending part count written through the NbPartsAlive setter. Each frame the master compares it
  /// with m_serverCurrentNbPartsAlive and broadcasts any change.
  /// </summary>
  private int                   m_nbPartsAlive                = 0;

  /// <summary>
  /// Synced count returned by NbPartsAlive. It is updated on every client by the SendNbPartsAlive
  /// RPC.
  /// </summary>
  private int                   m_serverCurrentNbPartsAlive   = 0;

  private bool                  m_carrierHasBeenInitialized   = false;
  private Transform             m_dockCameraHolder;

  /// <summary>
  /// Sabotage and boost timers count down in seconds on the master, and 0 means inactive. Expiry
  /// code sets them back to exactly 0 so the == 0f checks in the trigger methods detect a fresh
  /// start.
  /// </summary>
  private float                 m_sabotageForceFieldsTimer    = 0f;
  private float                 m_sabotageDisableTurretsTimer = 0f;
  private float                 m_sabotageDecreasePartRegenTimer = 0f;

  private float                 m_commandBoostTurretsTimer    = 0f;
  private float                 m_commandBoostPartRegenTimer  = 0f;
  private float                 m_commandBoostGunshipRegenTimer  = 0f;
  protected List<int>           m_fakeAlertEligiblePart       = new List<int>();

  private bool                  m_waitingForCarrierPartInit   = false;

	void Awake()
	{
    // The array is sized before non-master clients remove the placeholders, so every client knows
    // how many turrets to expect.
    Transform turretPositionsTransform = transform.Find("TurretPositions");
    TurretPlaceholder[] turretHolder      = turretPositionsTransform.GetComponentsInChildren<TurretPlaceholder>();
    m_carrierTurrets = new PerimeterTurret[turretHolder.Length];
    if(PhotonNetwork.isNonMasterClientInRoom)
    {
      Destroy(turretPositionsTransform.gameObject);
    }

    // -1 means no carrier has registered yet. Each carrier adds one here and subtracts one in
    // Update once its parts and turrets are ready.
    if(Global.Spawn.CarrierToInit == -1)
    {
      Global.Spawn.CarrierToInit = 1;
    }
    else
    {
      ++Global.Spawn.CarrierToInit;
    }
	}

	// Use this for initialization
	void Start ()
  {
    // A property assignment expression yields the assigned value, so both the pending and the
    // synced counts start at 6.
    m_serverCurrentNbPartsAlive = NbPartsAlive = 6;

    m_dockCameraHolder = transform.Find("HangarCameraHolder");
    // Only the local player's own carrier attaches the main camera to its hangar holder.
    if(TeamID == Global.LocalPlayerSystem.TeamID)
    {
      EnableHangarCamera(true);
    }
  }

  //--------------------------------------------------------

  void InitCarrier()
  {
    // While the team is still -1, neither flag is set, so Update calls this again every frame
    // until SetCarrier assigns TeamID.
    if(TeamID != -1)
    {
      StartCoroutine(InitCarrierParts());
      StartCoroutine(InitCarrierTurrets());
      m_carrierHasBeenInitialized = true;
      m_waitingForCarrierPartInit = true;
    }
  }

  //--------------------------------------------------------

  IEnumerator InitCarrierParts()
  {
    for(int i = 0; i < 9; ++i )
    {
      // Instantiation data carries the team, a target ID of 100*TeamID + i, and the prefab's
      // position and rotation. For team 2 and the Core at index 2, the ID is 202. Spawns are
      // spaced 0.1 s apart.
      Transform newPartTransform = PhotonNetwork.Instantiate(PATH_CARRIER_PARTS_PREFAB + CarrierPartsPrefab[i].name, Vector3.zero, Quaternion.identity, 0, new object[4]{TeamID, 100*TeamID + i, CarrierPartsPrefab[i].position, CarrierPartsPrefab[i].rotation}).transform;
      if(newPartTransform)
      {
        CarrierPart newCarrierPart = newPartTransform.GetComponent<CarrierPart>();
        if(newCarrierPart)
        {
          m_carrierParts[i] = newCarrierPart;
        }
        else
        {
          Debug.LogError("Fail to initialize " + CarrierPartsPrefab[i].name);
        }
      }
      else
      {
        Debug.LogError("Fail to instantiate " + CarrierPartsPrefab[i].name);
      }
      yield return new WaitForSeconds(0.1f);
    }
    m_serverCurrentNbPartsAlive = NbPartsAlive;
  }
  
  //--------------------------------------------------------

  IEnumerator InitCarrierTurrets()
  {
    // Zeroing the holder's transform makes the placeholder positions read below independent of
    // where the carrier sits in the scene.
    Transform turretPositionTransform = transform.Find("TurretPositions");
    
    // Once done to spawn the turrets, we allign to this point
    turretPositionTransform.position = Vector3.zero;
    turretPositionTransform.rotation = Quaternion.identity;
    
    TurretPlaceholder[] turretHolder = turretPositionTransform.GetComponentsInChildren<TurretPlaceholder>();
    
    for(int i = 0; i < turretHolder.Length; ++i)
    {
      // Turret target IDs continue after the nine part IDs, so team 1's first turret gets 109.
      Transform newTurretTransform = PhotonNetwork.Instantiate(PATH_CARRIER_PARTS_PREFAB + CarrierTurretsPrefab.name, Vector3.zero, Quaternion.identity, 0, new object[4]{TeamID, 100*TeamID + 9 + i, turretHolder[i].transform.position, turretHolder[i].transform.rotation}).transform;
      if(newTurretTransform)
      {
        PerimeterTurret newTurret = newTurretTransform.GetComponent<PerimeterTurret>();
        if(newTurret)
        {
          m_carrierTurrets[i] = newTurret;
        }
        else
        {
          Debug.LogError("Fail to initialize Turret " + i + " from Carrier " + TeamID);
        }
      }
      else
      {
        Debug.LogError("Fail to instantiate Turret " + i + " from Carrier " + TeamID);
      }
      yield return new WaitForSeconds(0.05f);
    }
    
    // The placeholders are needed only for spawning. Non-master clients already removed them in
    // Awake.
    Destroy(turretPositionTransform.gameObject);
  }
	
  //--------------------------------------------------------

  // Update is called once per frame
  void Update ()
  {
    // Running phase: only the master syncs the alive count and ticks the timers.
    if(m_carrierHasBeenInitialized && !m_waitingForCarrierPartInit)
    {
      if(PhotonNetwork.isMasterClient)
      {
        if(m_serverCurrentNbPartsAlive != m_nbPartsAlive)
        {
          m_serverCurrentNbPartsAlive = m_nbPartsAlive;
          // The local call mirrors the master's own synced value, and Others receive it by RPC. A
          // count of 0 or less ends the game with this carrier's team ID.
          SendNbPartsAlive(NbPartsAlive); //locally
          photonView.RPC("SendNbPartsAlive", PhotonTargets.Others, NbPartsAlive);
          if(m_nbPartsAlive <= 0)
          {
            Global.LocalGameStatusManager.EndGame(TeamID);
          }
        }
        UpdateSabotages();
        UpdateCarrierCommands();
      }
    }
    // Initialize Carrier Parts
    else if(!m_carrierHasBeenInitialized && !m_waitingForCarrierPartInit)
    {
      // Setup phase: the master starts spawning. Other clients skip straight to waiting, because
      // their parts and turrets arrive from the network.
      if(PhotonNetwork.isMasterClient)
      {
        InitCarrier();
      }
      else
      {
        m_carrierHasBeenInitialized = true;
        m_waitingForCarrierPartInit = true;    // Clients still need to wait
      }
      
    }
    else
    {
      // Waiting phase: the flag is recomputed every frame. It stays true while any part slot is
      // empty or uninitialized, and then while fewer turrets than expected have registered.
      m_waitingForCarrierPartInit = false;
      for(int i = 0; i < m_carrierParts.Length && !m_waitingForCarrierPartInit; ++i)
      {
        m_waitingForCarrierPartInit = m_carrierParts[i] == null || !m_carrierParts[i].HasBeenInitialized;
      }
      
      if(!m_waitingForCarrierPartInit)
      {
        m_waitingForCarrierPartInit = !(m_nbTurretsRetrieved == m_carrierTurrets.Length);
      }

      if(!m_waitingForCarrierPartInit)
      {
        // Reached once per carrier, because with the flag now false the first branch takes over
        // from the next frame.
        --Global.Spawn.CarrierToInit;
      }
    }
  }

  //--------------------------------------------------------

  void UpdateSabotages()
  {
    // Update Sabotage Timers
    // -- Enemy Sabotages
    if(m_sabotageForceFieldsTimer > 0f)
    {
      m_sabotageForceFieldsTimer -= Time.deltaTime;
      if(m_sabotageForceFieldsTimer <= 0f)
      {
        // The fields are restored only if the shield generator still stands. The timer is cleared
        // either way.
        if(m_carrierParts[(int)CarrierPartID.SHIELD_GENERATOR].TargetObj.IsTargetDestroyed == false)
        {
              photonView.RPC("SendForceFieldState", PhotonTargets.All, true);
        }
        m_sabotageForceFieldsTimer = 0f;
      }
    }
    
    if(m_sabotageDisableTurretsTimer > 0f)
    {
      m_sabotageDisableTurretsTimer -= Time.deltaTime;
      if(m_sabotageDisableTurretsTimer <= 0f)
      {
        // The timer is already at or below 0 here, which DisableTurrets requires before it sends
        // the reactivating RPC.
        DisableTurrets(false);
        m_sabotageDisableTurretsTimer = 0f;
      }
    }
    
    if(m_sabotageDecreasePartRegenTimer > 0f)
    {
      m_sabotageDecreasePartRegenTimer -= Time.deltaTime;
      if(m_sabotageDecreasePartRegenTimer <= 0f)
      {
        // Dividing undoes the multiply in DecreaseCarrierPartRegen: 1 × 0.5 = 0.5 during the
        // sabotage, and 0.5 / 0.5 = 1 afterwards. Boosts also multiply and divide, so overlapping
        // effects return to the same value in any order.
        CarrierPartRegenRatio /= SabotageReducedPartRegenRatio;
        m_sabotageDecreasePartRegenTimer = 0f;
      }
    }
  }
  
  //--------------------------------------------------------

  void UpdateCarrierCommands()
  {
    // Update Command Timers
    // -- Friendly Commands
    if(m_commandBoostTurretsTimer > 0f)
    {
      m_commandBoostTurretsTimer -= Time.deltaTime;
      if(m_commandBoostTurretsTimer <= 0f)
      {
        // Passing false resets every turret's damage modifier to 1.
        BoostTurrets(false);
        m_commandBoostTurretsTimer = 0f;
      }
    }
    // Adjust the regen of ally carrier parts here
    if(m_commandBoostPartRegenTimer > 0f)
    {
      m_commandBoostPartRegenTimer -= Time.deltaTime;
      if(m_commandBoostPartRegenTimer <= 0f)
      {
        CarrierPartRegenRatio /= CommandBoostPartRegenRatio;
        m_commandBoostPartRegenTimer = 0f;
      }
    }
    // Adjust the regen of ally gunships here
    if(m_commandBoostGunshipRegenTimer > 0f)
    {
      m_commandBoostGunshipRegenTimer -= Time.deltaTime;
      if(m_commandBoostGunshipRegenTimer <= 0f)
      {
        GunshipRegenRatio /= CommandBoostedGunshipRegenRatio;
        m_commandBoostGunshipRegenTimer = 0f;
      }
    }
  }

  //--------------------------------------------------------

  void OnDrawGizmos()
  {
    for(int i = 0; i < m_cannonBatteryTargetPoints.Length; ++i)
    {
      // Target points are local to the carrier and are drawn as 5-unit wire cubes in world space.
      Gizmos.DrawWireCube(transform.TransformPoint(m_cannonBatteryTargetPoints[i]), Vector3.one * 5f);
    }
  }

  //--------------------------------------------------------

  public void UpdateDamageMultiplier()
  {
    for(int i = 0; i < m_carrierParts.Length; ++i)
    {
      // Every part slot must be filled, since each is dereferenced without a check.
      m_carrierParts[i].TargetObj.DamageMultiplier = DamageReceivedRatio;
    }
  }

  //--------------------------------------------------------

  public void UpdateTurretsFireRate(float _modifier)
  {
    if(m_carrierTurrets != null && m_carrierTurrets.Length > 0)
    {
      for(int i = 0; i < m_carrierTurrets.Length; ++i)
      {
        m_carrierTurrets[i].Turret.OwnerStats.FireRateModifier = _modifier;
      }
    }
  }
  
  #region Server Only
  //-----------------------------------------------
	
  #endregion

  #region Client Only
  //-----------------------------------------------
  public void UpdateHealthAlertDisplay(bool _display)
  {
    for(int i = 0; i < m_carrierParts.Length; ++i)
    {
      Debug.Log (m_carrierParts[i]);
      m_carrierParts[i].TargetObj.DisplayAlert = _display;
    }
  }

  /// <summary>
  /// No bounds check is done, so _index must be within 0 to 8.
  /// </summary>
  public void SetPart(CarrierPart _part, int _index)
  {
    m_carrierParts[_index] = _part;
  }

  public void SetTurret(PerimeterTurret _turret)
  {
    // The master already holds its turrets from InitCarrierTurrets, so only other clients store
    // them here. The count grows on every client.
    if(PhotonNetwork.isNonMasterClientInRoom)
    {
      m_carrierTurrets[m_nbTurretsRetrieved]  = _turret;
    }
    ++m_nbTurretsRetrieved;
  }

  //--------------------------------------------------------

  public void UpdateGunshipShieldRegenRatio(float _ratio)
  {
    // Multiplies rather than sets, so calls stack: a ratio of 2 followed by 0.5 restores the
    // original modifier. Each ally ship is cast to ShipTargetableObject.
    TargetableObject[] allyShips = ConnectedShipList.GetAllyTargetableShips(100*TeamID).ToArray();
    for(int i = 0; i < allyShips.Length; ++i)
    {
      ((ShipTargetableObject)allyShips[i]).OwnerShip.ShipStats.ShieldRechargeRateModifier *= _ratio;
    }
  }

  //--------------------------------------------------------

  public Vector3 GetTeleportPosition()
  {
    // A fixed offset of (0, -110, -130) in the carrier's local space, converted to world space.
    return transform.TransformPoint(new Vector3(0f, -110f, -130f));
  }

  //--------------------------------------------------------

  public void EnableHangarCamera(bool _enabled)
  {
    // A false argument does nothing; the camera is not detached here.
    if(_enabled)
    {
      Global.MainCamera.Attach(m_dockCameraHolder, true);
    }
  }

  #endregion

  #region Voice commands
  //-----------------------------------------------
  public void DamageAllPartsDamage(float _damage)
  {
    for(int i = 0; i < m_carrierParts.Length; ++i)
    {
      // Destroyed parts are skipped. -1 is passed for both of the other ReceiveDamage arguments.
      if(!m_carrierParts[i].TargetObj.IsTargetDestroyed)
      {
        m_carrierParts[i].TargetObj.ReceiveDamage(_damage, -1, -1);
      }
    }
  }

  //--------------------------------------------------------

  public void DamageAllPartsPercent(float _percent)
  {
    for(int i = 0; i < m_carrierParts.Length; ++i)
    {
      if(!m_carrierParts[i].TargetObj.IsTargetDestroyed)
      {
        // _percent is a fraction of each part's Max_Health, so 0.25 against 1000 deals 250.
        m_carrierParts[i].TargetObj.ReceiveDamage(m_carrierParts[i].Max_Health * _percent, -1, -1);
      }
    }
  }
  //--------------------------------------------------------

  public void DamagePart(CarrierPartID _id, float _damage)
  {
    // The part slot must be filled. Destroyed parts are not skipped here.
    m_carrierParts[(int)_id].TargetObj.ReceiveDamage(_damage, -1, -1);
  }

  //--------------------------------------------------------

  public void FakeAlert()
  {
    if(PhotonNetwork.isMasterClient)
    {
      m_fakeAlertEligiblePart.Clear();
      // After the loop, this holds the highest health ratio of any part.
      float mostDamagedHealthRatio = 0f;
      float currentHealthRatio;
      for(int i = 0; i < m_carrierParts.Length; ++i)
      {
        currentHealthRatio = m_carrierParts[i].TargetObj.TargetHealth / m_carrierParts[i].TargetObj.MaxTargetHealth;
        if(currentHealthRatio > mostDamagedHealthRatio)
        {
          mostDamagedHealthRatio = currentHealthRatio;
        }
      }

      for(int i = 0; i < m_carrierParts.Length; ++i)
      {
        currentHealthRatio = m_carrierParts[i].TargetObj.TargetHealth / m_carrierParts[i].TargetObj.MaxTargetHealth;
        // Eligible parts are those within 0.1 of the highest ratio. Ratios 1.0, 0.95 and 0.6 give
        // a threshold of 0.9, which selects the first two.
        if(currentHealthRatio >= mostDamagedHealthRatio - 0.1f)
        {
          m_fakeAlertEligiblePart.Add(i);
        }
      }

      var range = new System.Random();   
      // The upper bound of Next is exclusive, so any eligible index can be drawn. The chosen part
      // ID is sent to every client.
      int idx = range.Next(0, m_fakeAlertEligiblePart.Count);
      photonView.RPC("SendFakeAlert", PhotonTargets.All, m_fakeAlertEligiblePart[idx]);
    }
  }

  //--------------------------------------------------------

  public void ShutDownForceFields()
  {
    if(PhotonNetwork.isMasterClient)
    {
      // Only a present, intact shield generator lets the shutdown go out. SendForceFieldState then
      // starts the restore timer on the master.
      if(m_carrierParts[(int)CarrierPartID.SHIELD_GENERATOR] && m_carrierParts[(int)CarrierPartID.SHIELD_GENERATOR].TargetObj.IsTargetDestroyed == false)
      {
        photonView.RPC("SendForceFieldState", PhotonTargets.All, false);
      }
    }
    // The notice appears on clients whose local player is on the other team.
    if(TeamID != ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Their Force Fields have been sabotaged", true);
  }

  //--------------------------------------------------------

  public void DisableTurrets(bool _deactivate)
  {
    if(PhotonNetwork.isMasterClient)
    {
      // The RPC goes out only when no disable sabotage is running, so a repeated sabotage just
      // restarts the timer. On expiry, UpdateSabotages calls back with false to reactivate the
      // turrets.
      if(m_sabotageDisableTurretsTimer <= 0f)
      {
        photonView.RPC("SendDisableTurrets", PhotonTargets.All, _deactivate);
      }

      if(_deactivate)
      {
        m_sabotageDisableTurretsTimer = SabotageDisableTurretsTime;
      }
    }

    if(_deactivate && TeamID != ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Their Turrets have been sabotaged", true);
  }
  
  //--------------------------------------------------------

  public void DecreaseCarrierPartRegen()
  {
    if(PhotonNetwork.isMasterClient)
    {
      // The reduction is applied only when no sabotage is running, so repeats refresh the timer
      // instead of compounding. For example, 1 becomes 0.5, not 0.25.
      if(m_sabotageDecreasePartRegenTimer == 0f)
      {
        CarrierPartRegenRatio    *= SabotageReducedPartRegenRatio;
      }
      m_sabotageDecreasePartRegenTimer = SabotageDecreasePartRegenTime;
    }
    if(TeamID != ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Their Carrier Parts regen have been sabotaged", true);
  }

  //--------------------------------------------------------

  public void BoostTurrets(bool _boost = true)
  {
    if(PhotonNetwork.isMasterClient)
    {
      bool timerWasAtZero = false;
      float modifier = 1f;
      if(_boost)
      {
        // Every boost revives destroyed turrets and restarts the timer. Only a boost that starts
        // from a stopped timer changes the modifier.
        timerWasAtZero = m_commandBoostTurretsTimer == 0f;
        m_commandBoostTurretsTimer = CommandBoostTurretsTime;
        modifier = TurretBoostedModifier;
      }

      for(int i = 0; i < m_carrierTurrets.Length; ++i)
      {
        if(_boost && m_carrierTurrets[i].TargetObj.IsTargetDestroyed)
        {
          m_carrierTurrets[i].Revive();
        }
        // && binds tighter than ||, so this reads as a fresh boost, or an un-boost; an un-boost
        // sets the modifier back to 1.
        if(_boost && timerWasAtZero || !_boost)
        {
          m_carrierTurrets[i].TurretStats.DamageModifier = modifier;
        }
      }
    }

    if(TeamID == ConnectedShipList.LocalPlayer.TeamID && _boost)
      Global.HudCamera.Hud.Alert("Our turrets haven been boosted", true);
  }
  
  //--------------------------------------------------------

  public void BoostPartRegen()
  {
    if(PhotonNetwork.isMasterClient)
    {
      // The multiply happens only on a fresh boost, so repeats extend the boost without
      // compounding it. UpdateCarrierCommands divides it back out on expiry.
      if(m_commandBoostPartRegenTimer == 0f)
      {
        CarrierPartRegenRatio    *= CommandBoostPartRegenRatio;
      }
      m_commandBoostPartRegenTimer = CommandBoostPartRegenTime;
    }

    if(TeamID == ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Our Carrier Parts regenerate faster.", true);
  }

  //--------------------------------------------------------

  public void BoostGunshipRegen()
  {
    if(PhotonNetwork.isMasterClient)
    {
      if(m_commandBoostGunshipRegenTimer == 0f)
      {
        // Same pattern as the part regen boost: multiply once, refresh the timer on repeats,
        // divide on expiry.
        GunshipRegenRatio    *= CommandBoostedGunshipRegenRatio;
      }
      m_commandBoostGunshipRegenTimer = CommandBoostGunshipRegenTime;
    }

    if(TeamID == ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Our gunships shield regenerates faster.", true);
  }
  
  //--------------------------------------------------------

  public void CastCorePurge()
  {
    if(PhotonNetwork.isMasterClient)
    {
      // The Core slot is cast to Core, and the purge runs only if that part exists and is not
      // destroyed.
      Core targetCore = (Core)(m_carrierParts[(int)CarrierPartID.CORE]);
      if(targetCore && targetCore.TargetObj.IsTargetDestroyed == false)
      {
        targetCore.ActivePurge();
      }
    }
    if(TeamID == ConnectedShipList.LocalPlayer.TeamID)
      Global.HudCamera.Hud.Alert("Warning! Imminent Core Purge!", true);
  }
  #endregion
	//--------------------------------------------------------
	
	//RPC ------------------------------------------------
	[RPC]
  private void SendNbPartsAlive(int _nbParts)
  {
    // Receives the master's part count. The master also calls this locally.
    m_serverCurrentNbPartsAlive = _nbParts;
  }

  [RPC]
	private void SetCarrier(int _id)
	{
		// Only IDs 1 and 2 pass, matching the lengths of the two layer tables.
		if(_id < 1 || _id > HangarShieldLayersID.Length || _id > CoreDoreLayersID.Length)
		{
			return;
		}
		TeamID = _id;
    // name is the GameObject name inherited from Component, so the scene object becomes Carrier1
    // or Carrier2.
    name = "Carrier" + _id;
    Name = name;

    m_indicatorDisplay = transform.Find("DockIndicator").GetComponent<IndicatorDisplay>();
    m_indicatorDisplay.ServerTeam = TeamID;

    HangarAccessShield.SetLayerRecursively(HangarShieldLayersID[_id-1]);
		// Open detectors get this team's door layer and close detectors get the other team's: team
		// 1 uses 26 and 27, team 2 uses 27 and 26.
		CoreAccessDoorsHolder.transform.Find("Left/OpenDoorDetector").gameObject.layer= CoreDoreLayersID[_id-1];
		CoreAccessDoorsHolder.transform.Find("Left/CloseDoorDetector").gameObject.layer= CoreDoreLayersID[(_id==1)?(1):(0)];
		CoreAccessDoorsHolder.transform.Find("Right/OpenDoorDetector").gameObject.layer= CoreDoreLayersID[_id-1];
		CoreAccessDoorsHolder.transform.Find("Right/CloseDoorDetector").gameObject.layer= CoreDoreLayersID[(_id==1)?(1):(0)];

		// Registers this carrier in its team's slot and parents that team's visuals prefab under
		// it.
		if(_id == 1)
		{
			ConnectedShipList.Carrier1 = this;

			Transform visuals = Instantiate(Resources.Load("_Carriers/CarrierVisuals1",typeof(Transform))) as Transform;
			visuals.parent = transform;
			visuals.name = "Visuals";
      visuals.ResetLocal(true);
		}
		else
		{
			ConnectedShipList.Carrier2 = this;
			
			Transform visuals = Instantiate(Resources.Load("_Carriers/CarrierVisuals2",typeof(Transform))) as Transform;
			visuals.parent = transform;
			visuals.name = "Visuals";
      visuals.ResetLocal(true);
		}
	}

  [RPC]
  private void SendFakeAlert(int _carrierPartID)
  {
    // The index received by the RPC is range-checked, and its slot must be filled.
    if(_carrierPartID >= 0 && _carrierPartID < m_carrierParts.Length && m_carrierParts[_carrierPartID])
    {
      // The carrier's own team sees a second-level alert on the part, raised the same way as a
      // real one. The other team gets a HUD notice naming the part.
      if(TeamID == ConnectedShipList.LocalPlayer.TeamID)
        m_carrierParts[_carrierPartID].TargetObj.SendAlert(CarrierPartTargetableObject.AlertLevel.SECOND);
      else
        Global.HudCamera.Hud.Alert("Their " + m_carrierParts[_carrierPartID].Name + " sent a Fake Alert", true);
    }
  }
  
  [RPC]
  private void SendForceFieldState(bool _active)
  {
    // Runs on every client, but only the master starts the restore timer, and only when the fields
    // go down.
    CoreAccessShieldsHolder.SetActive(_active);
    if(PhotonNetwork.isMasterClient && !_active)
    {
      m_sabotageForceFieldsTimer = SabotageForceFieldsTime;
    }
  }
  
  [RPC]
  private void SendDisableTurrets(bool _deactivate)
  {
    for(int i = 0; i < m_carrierTurrets.Length; ++i)
    {
      // Destroyed turrets are left alone. The others have their weapon set to the opposite of
      // _deactivate.
      if(!m_carrierTurrets[i].TargetObj.IsTargetDestroyed)
        m_carrierTurrets[i].Turret.ActivateWeapon(!_deactivate);
    }
  }

  [RPC]
  public void SetCarrierPart(int _id, bool _turret, int _teamID, int _targetID, Vector3 _prefabPosition, Quaternion _prefabRotation)
  {
    // _turret selects which array _id indexes. Out-of-range IDs are ignored.
    if(_turret)
    {
      if(m_carrierTurrets != null && _id >= 0 && _id < m_carrierTurrets.Length)
      {
        m_carrierTurrets[_id].SetCarrierPart(_teamID, _targetID, _prefabPosition, _prefabRotation);
      }
    }
    else
    {
      if(_id >= 0 && _id < m_carrierParts.Length)
      {
        m_carrierParts[_id].SetCarrierPart(_teamID, _targetID, _prefabPosition, _prefabRotation);
      }
    }
  }
  
  private void ClearScene()
  {
    PhotonNetwork.Destroy(photonView);
  }

  
  // Accessors
  //-----------------------------------------------

  public int NbPartsAlive
  {
    // Reads the synced count but writes the pending one, so a value set here shows in the getter
    // only after the master's next Update.
    get { return m_serverCurrentNbPartsAlive; }
    set { m_nbPartsAlive = value; }
  }

  //--------------------------------------------------------

  public int GetCarrierNbPartsAlive()
  {
    return m_serverCurrentNbPartsAlive;
  }

  //--------------------------------------------------------

  public bool ComTowerDestroyed { get { return IsPartDestroyed((int)CarrierPartID.COM_TOWER); } }

  //--------------------------------------------------------

  public Vector3[] CannonBatteryTargetPoints { get { return m_cannonBatteryTargetPoints; } }

  //--------------------------------------------------------

  public float CannonBatteryFiringTimer
  {
    get 
    { 
      // Returns 0 until the Cannon Battery slot is filled.
      return m_carrierParts[(int)CarrierPartID.CANNON_BATTERY] != null ?
        (m_carrierParts[(int)CarrierPartID.CANNON_BATTERY] as CannonBattery).FiringTimer : 0f; 
    }
  }

  //--------------------------------------------------------

  public bool IsInitialized { get { return m_carrierHasBeenInitialized; } }

  //--------------------------------------------------------

  public bool IsPartDestroyed(int _carrierPartID)
  {
    // An empty slot counts as not destroyed.
    return m_carrierParts[_carrierPartID] != null ? m_carrierParts[_carrierPartID].TargetObj.IsTargetDestroyed : false;
  }

  //--------------------------------------------------------

  public float GetCarrierPartHealthRatio(int _carrierPartID)
  {
    // Returns 1 for an empty slot or for zero max health, which avoids dividing by zero. A part at
    // 400 of 1000 health gives 0.4.
    return (m_carrierParts[_carrierPartID] != null && m_carrierParts[_carrierPartID].TargetObj.MaxTargetHealth != 0f) ?
      (m_carrierParts[_carrierPartID].TargetObj.TargetHealth / m_carrierParts[_carrierPartID].TargetObj.MaxTargetHealth)
      : 1f;
  }

  //--------------------------------------------------------

  public int NbTurrets { get { return m_carrierTurrets.Length; } }

  //--------------------------------------------------------

  public IndicatorDisplay DockIndicator { get { return m_indicatorDisplay; } set { m_indicatorDisplay = value; } }
}
