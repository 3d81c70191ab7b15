/*
 * Spawns each connected player's three ships (two chosen from the hangar, one drone) at
 * team-offset start positions when the networked level loads, and on the master client also
 * creates both carriers and broadcasts every ship's view IDs. The public counters WeaponsToInit,
 * ShipToInit and CarrierToInit are decremented by outside code. Update polls them each frame and
 * marks the matching InitSteps flag. Once every flag is set, it sends a single ready RPC to the
 * master client. Awake registers the transform for load-level events, and OnDestroy unregisters
 * it.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
// Class: SpawnScript
// Inherits the MonoBehavior Class
// A Script used to Spawn Players Safely (Manages Ships Datas Synchronization) and a team of drones

public class SpawnScript : Photon.MonoBehaviour
{
    // Consts
    private const int PROJECTILES_LAYER = 11;

    /// <summary>
    /// Both are paths under a Resources folder: SpawnPlayers loads the ship with Resources.Load,
    /// while PhotonNetwork.InstantiateSceneObject resolves the carrier by the same kind of name.
    /// </summary>
    private const string PATH_SHIP_PREFAB = "_Ships/Ship";
    private const string PATH_CARRIER_PREFAB = "_Carriers/Carrier";

    // Declarations
    public enum InitSteps { SHIPS, DOCK, WEAPONS, CARRIERS, COUNT }
    #region Variables
    // Color
    public Color[] PlayerColors = new Color[8];

    // Positions
    public Vector3[] CarrierPositions = new Vector3[] { new Vector3(-700, 0, 0), new Vector3(700, 0, 0) };
    /// <summary>
    /// Indexed by carrier slot 0 or 1: (0,1,0,0) is a 180 degree turn about Y and (0,0,0,1) is the
    /// identity, so the two carriers face each other.
    /// </summary>
    public static Quaternion[] CarrierRotation = new Quaternion[] { new Quaternion(0, 1, 0, 0) , new Quaternion(0, 0, 0, 1) };
    /// <summary>
    /// Indexed by PlayerSystem.LobbySlot (0 to 7) and added to CarrierPositions[TeamID - 1]; for
    /// example, slot 2 on team 1 starts at (9.2,-109.5,25) + (-700,0,0) = (-690.8,-109.5,25).
    /// </summary>
    public static Vector3[] PlayerStartingPos = new Vector3[] {new Vector3(3f, -109.5f, 30.5f), new Vector3(-3f, -109.5f, 30.5f), new Vector3(9.2f, -109.5f, 25), new Vector3(-9.2f, -109.5f, 25),
                                                               new Vector3(3f, -109.5f, -30.5f), new Vector3(-3f, -109.5f, -30.5f), new Vector3(9.2f, -109.5f, -25), new Vector3(-9.2f, -109.5f, -25)};
    /// <summary>
    /// Slots 0 to 3 keep the identity rotation and slots 4 to 7 are turned 180 degrees about Y,
    /// matching their negative-z start positions.
    /// </summary>
    public static Quaternion[] PlayerStartingRotation = new Quaternion[] { new Quaternion(0 , 0, 0, 1), new Quaternion(0, 0, 0, 1), new Quaternion(0 , 0, 0, 1), new Quaternion(0, 0, 0, 1),
                                                                           new Quaternion(0, 1 , 0, 0), new Quaternion(0, 1 , 0, 0), new Quaternion(0, 1 , 0, 0), new Quaternion(0, 1 , 0, 0) };
    public Dock[] TeamDocks;
    private LobbySystem m_lobby;

    // Init synchro
    public bool[] InitDone = new bool[(int)InitSteps.COUNT];
    /// <summary>
    /// -1 means "not yet counted"; Update only marks a step done when a counter is exactly 0, so
    /// each counter must be assigned its total before it is decremented.
    /// </summary>
    public int WeaponsToInit = -1;
    public int ShipToInit = -1;
    public int CarrierToInit = -1;
    public List<FiringSystem> FiringSystemToInit = new List<FiringSystem>();

    /// <summary>
    /// Latched once all steps are done, so Update stops polling and SendInitDone runs only once.
    /// </summary>
    private bool m_initStepsComplete = false;
    #endregion
    // Properties
    public bool InitStepsComplete
    {
        get { return m_initStepsComplete; }
    }
    #region Public Member Methods
    // Awake 
    private void Awake()
    {
        // Registering here and removing in OnDestroy keeps the shared receiver list free of
        // destroyed transforms; Global.Spawn exposes this instance to other scripts.
        ConnectedShipList.LoadLevelEventReceivers.Add(transform);
        Global.Spawn = this;
    }

    // Use this for initialization
    private void Start()
    {

    }

    private void CheckShowManualStartInput()
    {
    }


    // Update is called once per frame
    private void Update()
    {
        CheckShowManualStartInput();

        // Init Synchro
        if (!m_initStepsComplete)
        {
            if (WeaponsToInit == 0 && !InitDone[(int)InitSteps.WEAPONS])
            {
                InitDone[(int)InitSteps.WEAPONS] = true;
                Debug.Log("All weapons initialized");
            }

            if (ShipToInit == 0 && !InitDone[(int)InitSteps.SHIPS])
            {
                InitDone[(int)InitSteps.SHIPS] = true;
                Debug.Log("All ships initialized");
            }

            if (CarrierToInit == 0 && !InitDone[(int)InitSteps.CARRIERS])
            {
                InitDone[(int)InitSteps.CARRIERS] = true;
                Debug.Log("Carriers Done Init");
            }

            // COUNT is 4, so SHIPS, DOCK, WEAPONS and CARRIERS must all be true; DOCK is never set
            // in this class and has to be set through InitDone from outside.
            int initDoneIdx = 0;
            for (int i = 0; i < (int)InitSteps.COUNT; ++i)
            {
                if (InitDone[i])
                    ++initDoneIdx;
            }
            if (initDoneIdx >= (int)InitSteps.COUNT)
            {
                m_initStepsComplete = true;
                SendInitDone();

                if (Global.Loading)
                    Global.Loading.Text = "Waiting for other players...";
            }
        }
    }

    // Threat Each Player 
    private void AssignViewIDs()
    {
        PlayerSystem player = null;
        // Set View ID of every ship ready to go
        for (int i = 0; i < m_lobby.ConnectedPlayerCount; ++i)
        {
            // Each entry is passed on directly, so ConnectedPlayers must hold no null within
            // ConnectedPlayerCount here.
            player = m_lobby.ConnectedPlayers[i];
            AssignPlayerShipViewIDs(player);
        }
    }

    /// <summary>
    /// Gathers 18 view IDs (six per ship, ships 0, 1 and 2) in a fixed order that the
    /// SendShipsViewIDs receiver depends on. Wing weapons and the add-on may be absent and send
    /// null. The primary weapon and species ability are dereferenced directly, so every ship must
    /// have them.
    /// </summary>
    private void AssignPlayerShipViewIDs(PlayerSystem _player)
    {
        PhotonViewID primaryShipViewId = _player.PlayerShips[0].photonView.viewID;
        PhotonViewID primaryShipPrimaryWeaponViewId = _player.PlayerShips[0].PrimaryWeapon.photonView.viewID;
        PhotonViewID primaryShipWingWeapon1ViewId = _player.PlayerShips[0].WingWeapons[0] != null ? _player.PlayerShips[0].WingWeapons[0].photonView.viewID : null;
        PhotonViewID primaryShipWingWeapon2ViewId = _player.PlayerShips[0].WingWeapons[1] != null ? _player.PlayerShips[0].WingWeapons[1].photonView.viewID : null;
        PhotonViewID primaryShipSpeciesAbilityViewId = _player.PlayerShips[0].SpeciesAbility.photonView.viewID;
        PhotonViewID primaryShipAddonViewId = _player.PlayerShips[0].AddOnAbility != null ? _player.PlayerShips[0].AddOnAbility.photonView.viewID : null;

        PhotonViewID secondaryShipViewId = _player.PlayerShips[1].photonView.viewID;
        PhotonViewID secondaryShipPrimaryWeaponViewId = _player.PlayerShips[1].PrimaryWeapon.photonView.viewID;
        PhotonViewID secondaryShipWingWeapon1ViewId = _player.PlayerShips[1].WingWeapons[0] != null ? _player.PlayerShips[1].WingWeapons[0].photonView.viewID : null;
        PhotonViewID secondaryShipWingWeapon2ViewId = _player.PlayerShips[1].WingWeapons[1] != null ? _player.PlayerShips[1].WingWeapons[1].photonView.viewID : null;
        PhotonViewID secondaryShipSpeciesAbilityViewId = _player.PlayerShips[1].SpeciesAbility.photonView.viewID;
        PhotonViewID secondaryShipAddonViewId = _player.PlayerShips[1].AddOnAbility != null ? _player.PlayerShips[1].AddOnAbility.photonView.viewID : null;
        
        PhotonViewID drone1ShipViewId = _player.PlayerShips[2].photonView.viewID;
        PhotonViewID drone1ShipPrimaryWeaponViewId = _player.PlayerShips[2].PrimaryWeapon.photonView.viewID;
        PhotonViewID drone1ShipWingWeapon1ViewId = _player.PlayerShips[2].WingWeapons[0] != null ? _player.PlayerShips[2].WingWeapons[0].photonView.viewID : null;
        PhotonViewID drone1ShipWingWeapon2ViewId = _player.PlayerShips[2].WingWeapons[1] != null ? _player.PlayerShips[2].WingWeapons[1].photonView.viewID : null;
        PhotonViewID drone1ShipSpeciesAbilityViewId = _player.PlayerShips[2].SpeciesAbility.photonView.viewID;
        PhotonViewID drone1ShipAddonViewId = _player.PlayerShips[2].AddOnAbility != null ? _player.PlayerShips[2].AddOnAbility.photonView.viewID : null;


        // Sent to Others only, because the master client allocated these IDs itself in
        // SpawnPlayers.
        _player.photonView.RPC("SendShipsViewIDs", PhotonTargets.Others,
                                                   primaryShipViewId, primaryShipPrimaryWeaponViewId, primaryShipWingWeapon1ViewId, primaryShipWingWeapon2ViewId, primaryShipSpeciesAbilityViewId, primaryShipAddonViewId,
                                                   secondaryShipViewId, secondaryShipPrimaryWeaponViewId, secondaryShipWingWeapon1ViewId, secondaryShipWingWeapon2ViewId, secondaryShipSpeciesAbilityViewId, secondaryShipAddonViewId,
                                                   drone1ShipViewId, drone1ShipPrimaryWeaponViewId, drone1ShipWingWeapon1ViewId, drone1ShipWingWeapon2ViewId, drone1ShipSpeciesAbilityViewId, drone1ShipAddonViewId);
    }

    private void SendInitDone()
    {
        Debug.Log("Done Init");
        // Readiness is reported only to the master client, which can then gather it from every
        // player.
        Global.use.photonView.RPC("SendPlayerReady", PhotonTargets.MasterClient);
    }

    /// <summary>
    /// Runs as a coroutine after a 0.2 s delay. Pausing the Photon message queue holds back
    /// incoming RPCs, such as the view-ID broadcast, until every local ship exists to receive them.
    /// </summary>
    IEnumerator SpawnPlayers()
    {
        yield return new WaitForSeconds(0.2f);
        // Instantiate
        Transform shipPrefab = (Transform)Resources.Load(PATH_SHIP_PREFAB, typeof(Transform));
        PlayerSystem player = null;

        PhotonNetwork.isMessageQueueRunning = false;
        // Null players are skipped, but the 0.1 s pause below still runs for their slot.
        for (int i = 0; i < m_lobby.ConnectedPlayerCount; ++i)
        {
            player = m_lobby.ConnectedPlayers[i];
            if (player != null)
            {
                // We Create the Three Player's ships
                for (int j = 0; j < 2 + 1; ++j)
                {
                    // Instantiate the Ship Object
                    Transform newShipTransfo = (Transform)Instantiate(shipPrefab, PlayerStartingPos[player.LobbySlot] + CarrierPositions[player.TeamID - 1] + new Vector3(0, j * 5, 0) , PlayerStartingRotation[player.LobbySlot]);

                    // If Ship has been instantiated
                    if (newShipTransfo != null)
                    {
                        // Store the Ship and init it with the needed Data
                        player.PlayerShips[j] = newShipTransfo.GetComponent<Ship>();
                        // Ships 0 and 1 use the player's two hangar choices and ship 2 uses the
                        // first drone entry; each is raised j * 5 units, so the three spawn at +0,
                        // +5 and +10 on Y.
                        ShipInfo shipInfo = j < 2 ? player.PlayerShipsHangar[player.ChosenShipsIndex[j]] : StatsManager.DronesInfo[0];
                        player.PlayerShips[j].Init(j, shipInfo , player);

                        // Only the master client allocates view IDs; other clients get them later
                        // through the SendShipsViewIDs RPC.
                        if (PhotonNetwork.isMasterClient)
                            player.PlayerShips[j].photonView.viewID = PhotonNetwork.AllocateViewID();
                    }
                    else
                        Debug.LogError("Could Not Instantiate Ship" + (i + 1).ToString() + " for player " + player.PlayerName);
                }

                // Done after the inner loop because the broadcast reads all three ships of this
                // player.
                if (PhotonNetwork.isMasterClient)
                {
                    // Assign View IDs
                    AssignPlayerShipViewIDs(player);
                }
            }

            yield return new WaitForSeconds(0.1f);

        }
        // Resuming the queue releases any RPCs held back while the ships were being created.
        PhotonNetwork.isMessageQueueRunning = true;
    }

    /// <summary>
    /// Master-only, because scene objects created this way are shared by the room. Carrier 1 goes
    /// to CarrierPositions[0], which SpawnPlayers also uses for TeamID 1, so the team numbers sent
    /// by SetCarrier line up with the ship offsets.
    /// </summary>
    private void SpawnCarriers()
    {
        // We Create the two Carriers
        Transform newCarrier1 = PhotonNetwork.InstantiateSceneObject(PATH_CARRIER_PREFAB, CarrierPositions[0], CarrierRotation[0], 0, null).transform;
        newCarrier1.GetComponent<PhotonView>().RPC("SetCarrier", PhotonTargets.All, 1);

        Transform newCarrier2 = PhotonNetwork.InstantiateSceneObject(PATH_CARRIER_PREFAB, CarrierPositions[1], CarrierRotation[1], 0, null).transform;
        newCarrier2.GetComponent<PhotonView>().RPC("SetCarrier", PhotonTargets.All, 2);
    }

    private void OnNetworkLoadedLevel()
    {
        // Ignore projectiles among themselves and ship shields with hangar shields
        Physics.IgnoreLayerCollision(PROJECTILES_LAYER, PROJECTILES_LAYER);
        // The same index i reads ShipShieldLayersID, so that array must be at least as long as
        // HangarShieldLayersID.
        for (int i = 0; i < Carrier.HangarShieldLayersID.Length; ++i)
        {
            Physics.IgnoreLayerCollision(Ship.ShipShieldLayersID[i], Carrier.HangarShieldLayersID[i]);
        }


        // Saving Match Info
        m_lobby = Global.Lobby;

        // Spawn All Players
        StartCoroutine("SpawnPlayers");
        // Spawn All Carriers
        if (PhotonNetwork.isMasterClient)
            SpawnCarriers();
    }

    /// <summary>
    /// Removes the departed player's RPCs that the server has buffered, so clients joining later do
    /// not replay them.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer _player)
    {
        Debug.Log("Clean up after player " + _player);
        PhotonNetwork.RemoveRPCs(_player);
    }

    private void OnDestroy()
    {
        // Pairs with the registration in Awake.
        ConnectedShipList.LoadLevelEventReceivers.Remove(transform);
    }
    #endregion
}
