/*
 * Keeps a static registry of every targetable object in a match, keyed by an integer target ID and
 * also sorted into per-team lists of ships, carrier parts (with and without turrets) and
 * miscellaneous objects. AddShip and AddMisc hand out IDs from team ranges and then call
 * AddTargetableObject, which fills the dictionary and the right list and raises a change flag. The
 * next Update sees that flag and, through reflection, tells each registered listener that the
 * available targets changed. Lookups resolve a team from an ID through the dictionary, so an
 * object must be added before any getter is called with its ID; the lists are emptied when a room
 * is left or the GamePlay scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public class ConnectedShipList : Photon.MonoBehaviour {
	
	/// <summary>
	/// Layer names turned into IgnoreProjectilesAndShipsLayerMasks in Awake; the next array feeds
	/// IgnoreProjectileLayerMask.
	/// </summary>
	private static string[] ClearViewLayer		 = { "Terrain", "CarrierShieldTeam1", "CarrierShieldTeam2", "Carrier", "Default" };
	private static string[] ProjectileColliderLayer = { "Terrain", "CarrierShieldTeam1", "CarrierShieldTeam2", "ShipShieldTeam1", "ShipShieldTeam2", "Carrier", "Default", "IgnoreMotionBlur" };

	/// <summary>
	/// Dummy objects get IDs counting down from here (999, 998, ...), below the misc range that
	/// starts at 1000.
	/// </summary>
	private static int m_nextDummyID = 999;

	/// <summary>
	/// Every registered object by its TargetID; FromTeam1 reads the team from here, so an ID
	/// missing from it makes the Dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<int,TargetableObject> m_targetObjDict			  = new Dictionary<int,TargetableObject>();
	private static List<TargetableObject> m_listTargetableShipsTeam1		 = null;
	private static List<TargetableObject> m_listTargetableShipsTeam2		 = null;
	private static List<TargetableObject> m_listTargetableCarrierPartsTeam1  = null;
	private static List<TargetableObject> m_listTargetableCarrierPartsTeam2  = null;
	private static List<TargetableObject> m_listTargetableCarrierPartsNoTurretsTeam1  = null;
	private static List<TargetableObject> m_listTargetableCarrierPartsNoTurretsTeam2  = null;
	private static List<TargetableObject> m_listTargetableMiscTeam1			= null;
	private static List<TargetableObject> m_listTargetableMiscTeam2			= null;

	public static Carrier Carrier1 = null;
	public static Carrier Carrier2 = null;
	public static int IgnoreProjectileLayerMask;
	public static int  IgnoreProjectilesAndShipsLayerMasks;
	public static PlayerSystem LocalPlayer = null;
	
	/// <summary>
	/// Set by AddTargetableObject and cleared in NotifyWLS, so any number of additions within one
	/// frame lead to one notification pass.
	/// </summary>
	private static bool m_availableTargetsHaveChange = false;

	public static List<TargetableObject> OutFriendlyShips = new List<TargetableObject>();
	public static List<TargetableObject> OutEnemyShips = new List<TargetableObject>();

	public static List<Transform> LoadLevelEventReceivers = new List<Transform>();
	/// <summary>
	/// Objects told about target changes; each is expected to have a public method named
	/// SetAvailableTargetsHasChanged taking one bool.
	/// </summary>
	public static List<UnityEngine.Object> m_targetsChangedNotify = new List<UnityEngine.Object>();

	public static TargetableObject OutPlayerShip;

	public static ConnectedShipList instance;

	void Awake() {
		// Only the first instance is kept in the static field, but every Awake replaces all eight
		// static lists with new empty ones and clears both carrier references.
		if (instance == null) instance = this;

        m_listTargetableShipsTeam1 = new System.Collections.Generic.List<TargetableObject> ();
		m_listTargetableShipsTeam2 = new System.Collections.Generic.List<TargetableObject> ();
		m_listTargetableCarrierPartsTeam1 = new System.Collections.Generic.List<TargetableObject>();
		m_listTargetableCarrierPartsTeam2 = new System.Collections.Generic.List<TargetableObject>();
		m_listTargetableCarrierPartsNoTurretsTeam1 = new System.Collections.Generic.List<TargetableObject>();
		m_listTargetableCarrierPartsNoTurretsTeam2 = new System.Collections.Generic.List<TargetableObject>();
		m_listTargetableMiscTeam1 = new System.Collections.Generic.List<TargetableObject>();
		m_listTargetableMiscTeam2 = new System.Collections.Generic.List<TargetableObject>();
		Carrier1 = null;
		Carrier2 = null;

		// Both masks are built here from the layer name arrays above and are static, so other code
		// can read them after the first Awake.
		IgnoreProjectileLayerMask = UnityEngineExtensions.ProcessLayerMask(ProjectileColliderLayer);
		IgnoreProjectilesAndShipsLayerMasks = UnityEngineExtensions.ProcessLayerMask(ClearViewLayer);
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_availableTargetsHaveChange)
		{
			
			NotifyWLS();
		}
	}

	private void NotifyWLS()
	{
		// The flag is reset before the loop, so an addition made by a listener during the calls is
		// picked up on the next frame.
		m_availableTargetsHaveChange = false;

		MethodInfo method = null;

		for (int i = 0; i < m_targetsChangedNotify.Count; i++)
		{
			// Looked up by name on the runtime type; objects without a public method of that name
			// are skipped silently.
			method = m_targetsChangedNotify[i].GetType().GetMethod("SetAvailableTargetsHasChanged");
			if (method != null)
			{
				method.Invoke(m_targetsChangedNotify[i],new object[] { true });
			}

		}
	}

	public static void AddNewTargetNotify(UnityEngine.Object _obj)
	{
		// Contains compares the object itself, so registering the same object twice logs an error
		// and keeps a single entry.
		if (!m_targetsChangedNotify.Contains(_obj))
		{
			m_targetsChangedNotify.Add(_obj);
		}
		else
		{
			Debug.LogError("Trying to add " + _obj.name + "But it is already added");
		}
	}


	/// <summary>
	/// Also empties the listener list, so listeners must call AddNewTargetNotify again after a
	/// clear; the dummy ID counter and the carrier references are not reset here.
	/// </summary>
	public static void ClearListsAndDictionary()
	{
		if (m_targetObjDict != null) {m_targetObjDict.Clear ();}
        if (m_listTargetableShipsTeam1 != null) { m_listTargetableShipsTeam1.Clear(); }
        if (m_listTargetableShipsTeam2 != null) { m_listTargetableShipsTeam2.Clear(); }
        if (m_listTargetableCarrierPartsTeam1 != null) { m_listTargetableCarrierPartsTeam1.Clear(); }
        if (m_listTargetableCarrierPartsTeam2 != null) { m_listTargetableCarrierPartsTeam2.Clear(); }
        if (m_listTargetableCarrierPartsNoTurretsTeam1 != null) { m_listTargetableCarrierPartsNoTurretsTeam1.Clear(); }
        if (m_listTargetableCarrierPartsNoTurretsTeam2 != null) { m_listTargetableCarrierPartsNoTurretsTeam2.Clear(); }
        if (m_listTargetableMiscTeam1 != null) { m_listTargetableMiscTeam1.Clear(); }
        if (m_listTargetableMiscTeam2 != null) { m_listTargetableMiscTeam2.Clear(); }
        if (m_targetsChangedNotify != null)	{ m_targetsChangedNotify.Clear();}
	}

	public static Dictionary<int,TargetableObject> TargetObjDictionary
	{
		get {return m_targetObjDict;}
	}

	/// <summary>
	/// Reads the team from the dictionary entry for the ID; a team other than 1 or 2 is logged and
	/// then treated as team 2, since the result is true only for team 1.
	/// </summary>
	private static bool FromTeam1(int _targetID)
	{
		if(m_targetObjDict[_targetID].ServerTeam != 1 && m_targetObjDict[_targetID].ServerTeam != 2)
		{
			Debug.LogError(GetTargetableObjectFromID(_targetID) + " team id is not valid");
		}
		return (m_targetObjDict[_targetID].ServerTeam == 1);
	}

	#region ADD
	/// <summary>
	/// IDs start at 10 for team 1 and 20 for team 2 and follow the last ship in that team's list.
	/// Example: team 1 with last ID 13 gives 14; last ID 19 gives 39, skipping the block of 20s
	/// that team 2 starts from; team 2 with last ID 29 gives 49.
	/// </summary>
	public static int AddShip(TargetableObject _to)
	{
		List<TargetableObject> l = null;
		int newID = -1;

		if (_to.ServerTeam == 1)
		{
			l = m_listTargetableShipsTeam1;
			newID = 10;		// Team1 ships ids are in the 1st range. (10-19)
		}
		else
		{
			l = m_listTargetableShipsTeam2;
			newID = 20;	// Team2 ships ids are in the 2nd range (20-29) 
		}

		if (l.Count > 0)	// If there's no ship yet, start using the first IDs
		{
			TargetableObject last = l[l.Count - 1];		// Get the last ship in the list
			// Tests whether the next ID would end in 0, meaning the current block of ten is used
			// up.
			if (((last.TargetID + 1) % 10) != 0) // If the ID isn't 9 (and so we didn't leave the range) we use the next ID
			{
				newID = last.TargetID + 1;			// Take the next ID
			}
			else
			{
				newID = last.TargetID + 20;		// OR we start over with the first ID of the team and skip the second one
			}
		}

		// Only logged; the ID is still assigned and registered.
		if (newID >= 100)
		{
			Debug.LogError("We have reached the max amount of ships for a team! Must find another way to calculate IDs");
		}
		_to.TargetID = newID;

		AddTargetableObject(_to);

		return newID;
	}

	/// <summary>
	/// Same scheme as AddShip without blocks: the first misc of team 1 gets 1000, then each new one
	/// is the last ID plus 1, so a last ID of 1005 gives 1006.
	/// </summary>
	public static int AddMisc(TargetableObject _to)
	{
		List<TargetableObject> l = null;
		int newID = -1;

		if (_to.ServerTeam == 1)
		{
			l = m_listTargetableMiscTeam1;
			newID = 1000;	// Team1 miscs ids are in the 1st range. (1000-1999)
		}
		else
		{
			l = m_listTargetableMiscTeam2;
			newID = 2000;	// Team2 miscs ids are in the 2nd range (2000-2999) 
		}

		if (l.Count > 0)	// If there's no misc yet, start using the first IDs
		{
			newID = l[l.Count - 1].TargetID+1; // Take the next id
		}

		if (newID >= 3000)
		{
			Debug.LogError("We have reached the max amount of miscs for a team! Must find another way to calculate IDs");
		}
		_to.TargetID = newID;
		
		AddTargetableObject(_to);

		return newID;
	}

	/// <summary>
	/// Dummies get a fresh ID from the countdown counter, overwriting any ID already set. The
	/// object then goes into the dictionary and into one team list chosen by its type, or two lists
	/// for a non-turret carrier part.
	/// </summary>
	public static void AddTargetableObject(TargetableObject _to, bool _turret = false, bool _isDummy = false)
	{
		// IF this parameter is true we want to create a TargetID for this pbject since it's a dummy
		if(_isDummy)	_to.TargetID = m_nextDummyID--;

		// On a duplicate ID the error is logged but the object still goes into a list below, and
		// its team is then read from the earlier dictionary entry.
		if (!m_targetObjDict.ContainsKey(_to.TargetID))
			m_targetObjDict.Add(_to.TargetID, _to);
		else
		{
			Debug.LogError("Trying to add " + _to.Name + " ("+_to+") with target ID:"+_to.TargetID+". But it is already used for " + m_targetObjDict[_to.TargetID]);
		}
		
		// Decoys are ship objects too but are excluded here, so they fall through to the misc
		// lists.
		if (((_to as ShipTargetableObject) != null) && ((_to as DecoyTargetableObject) == null))
		{
			if (FromTeam1(_to.TargetID))
			{
				m_listTargetableShipsTeam1.Add(_to);
			}
			else
			{
				m_listTargetableShipsTeam2.Add(_to);
			}
		}
		else if ((_to as CarrierPartTargetableObject) != null)
		{
			// Every carrier part goes in the all-parts list; only those added with _turret false
			// also go in the no-turret list.
			if (FromTeam1(_to.TargetID))
			{
				m_listTargetableCarrierPartsTeam1.Add(_to);
				if(!_turret) m_listTargetableCarrierPartsNoTurretsTeam1.Add(_to);
			}
			else
			{
				m_listTargetableCarrierPartsTeam2.Add(_to);
				if(!_turret) m_listTargetableCarrierPartsNoTurretsTeam2.Add(_to);
			}
		}
		else
		{
			if (FromTeam1(_to.TargetID))
			{
				m_listTargetableMiscTeam1.Add(_to);
			}
			else
			{
				m_listTargetableMiscTeam2.Add(_to);
			}
		}

		// Picked up by the next Update, which calls NotifyWLS.
		m_availableTargetsHaveChange = true;
	}
	#endregion

	#region IS
	public static bool IsFriendlyWithLocal(TargetableObject _target)
	{
		// Compares against Global.LocalPlayerSystem, not the LocalPlayer field of this class.
		return (_target.ServerTeam == Global.LocalPlayerSystem.TeamID);
	}
	#endregion

	#region ON
	/// <summary>
	/// Chooses the list from the ID range alone without touching the dictionary, then removes
	/// matching entries; the dictionary entry and the no-turret lists are left as they are.
	/// Example: 15 selects team 1 ships, 150 team 1 carrier parts, 500 team 2 carrier parts, 2500
	/// team 2 misc.
	/// </summary>
	public void OnTargetDestroyed(int _targetID)
	{
		List<TargetableObject> l = null;

		if (_targetID < 100)
		{
			if (_targetID < 20)		// Team 1 ships are from 10 to 19
			{
				l = m_listTargetableShipsTeam1;
			}
			else					// Team 2 ships are from 20 to 29
			{
				l = m_listTargetableShipsTeam2;
			}
		}
		else if (_targetID < 200)	// Team 1 boss parts are from 100 to 199
		{
			l = m_listTargetableCarrierPartsTeam1;
		}
		else if (_targetID < 1000)	// Team 2 boss parts are from 200 to 299
		{
			l = m_listTargetableCarrierPartsTeam2;
		}
		else if (_targetID < 2000)	// Team 1 miscs are from 1000 to 1999
		{
			l = m_listTargetableMiscTeam1;
		}
		else						// Team 2 miscs are from 2000 to 2999
		{
			l = m_listTargetableMiscTeam2;
		}

		for (int i = 0; i < l.Count; i++)
		{
			if (l[i].TargetID == _targetID)
			{
				l.Remove(l[i]);
			}
			// Logs, pauses the editor through Debug.Break and stops the loop once the index passes
			// 1000.
			if (i > 1000)
			{
				Debug.LogError("For index is over 1000");
				Debug.Break();
				break;
			}
		}

	}

	void OnLeftRoom()
	{
		ClearListsAndDictionary();
	}

	void OnLevelWasLoaded(int _level)
	{
		// Only the scene named GamePlay triggers the reset; other scene loads keep the registry.
		if(Application.loadedLevelName == "GamePlay")
		{
			ClearListsAndDictionary();

			// Reset nb of destroyed ships
			if (PhotonNetwork.player == LocalPlayer.TheOwner)
			{ 
				// Only the client whose Photon player owns LocalPlayer resets this counter.
				LocalPlayer.NbDestroyedShips = 0; 
			}
		}
	}

	#endregion

	#region GET

	/// <summary>
	/// Team is resolved through FromTeam1, so the ID must already be registered; the carrier fields
	/// are null until other code assigns them.
	/// </summary>
	public static Carrier GetEnemyCarrier(int _targetID)
	{
		if (FromTeam1(_targetID))	return Carrier2;
		return Carrier1;
	}

	public static Carrier GetAllyCarrier(int _targetID)
	{
		if (FromTeam1(_targetID))	return Carrier1;
		return Carrier2;
	}

	public static Carrier GetCarrierByTeam(int _team)
	{
		// Any team value other than 1 returns Carrier2.
		if(_team == 1)	return Carrier1;
		return Carrier2;
	}

	/// <summary>
	/// These getters return the stored lists themselves, so changes a caller makes to them change
	/// the registry.
	/// </summary>
	public static List<TargetableObject> GetAllyTargetableShips(int _playerTargetID)
	{
		if (FromTeam1(_playerTargetID))
		{
			return m_listTargetableShipsTeam1;
		}
		else
		{
			return m_listTargetableShipsTeam2;
		}
	}

	public static List<TargetableObject> GetEnemyTargetableShips(int _playerTargetID)
	{
		if (!FromTeam1(_playerTargetID))
		{
			return m_listTargetableShipsTeam1;
		}
		else
		{
			return m_listTargetableShipsTeam2;
		}
	}

	public static List<TargetableObject> GetAllyTargetableCarrierParts(int _playerTargetID)
	{
		if (FromTeam1(_playerTargetID))
		{
			return m_listTargetableCarrierPartsTeam1;
		}
		else
		{
			return m_listTargetableCarrierPartsTeam2;
		}
	}


	public static List<TargetableObject> GetAllyTargetableCarrierPartsNoTurrets(int _playerTargetID)
	{
		if (FromTeam1(_playerTargetID))
		{
			return m_listTargetableCarrierPartsNoTurretsTeam1;
			
		}
		else
		{
			return m_listTargetableCarrierPartsNoTurretsTeam2;
		}
	}

	public static List<TargetableObject> GetEnemyTargetableCarrierParts(int _playerTargetID)
	{
		if (!FromTeam1(_playerTargetID))
		{
			return m_listTargetableCarrierPartsTeam1;
		}
		else
		{
			return m_listTargetableCarrierPartsTeam2;
		}
	}

	public static List<TargetableObject> GetEnemyTargetableCarrierPartsNoTurrets(int _playerTargetID)
	{
		if (!FromTeam1(_playerTargetID))
		{
			return m_listTargetableCarrierPartsNoTurretsTeam1;
		}
		else
		{
			return m_listTargetableCarrierPartsNoTurretsTeam2;
		}
	}

	public static List<TargetableObject> GetAllyTargetableMisc(int _playerTargetID)
	{
		if (FromTeam1(_playerTargetID))
		{
			return m_listTargetableMiscTeam1;
		}
		else
		{
			return m_listTargetableMiscTeam2;
		}
	}

	public static List<TargetableObject> GetEnemyTargetableMisc(int _playerTargetID)
	{
		if (!FromTeam1(_playerTargetID))
		{
			return m_listTargetableMiscTeam1;
		}
		else
		{
			return m_listTargetableMiscTeam2;
		}
	}

	public static TargetableObject GetTargetableObjectFromID(int _targetID)
	{
		// Returns null with a logged error when the ID is unknown, where the team-based getters
		// throw.
		TargetableObject temp = m_targetObjDict.ContainsKey(_targetID)? m_targetObjDict[_targetID] : null;
		if (!temp) { Debug.LogError("TargetID:" + _targetID + " is not present in the dictionary. It has probably not been initialized yet."); }
		return temp;
	}
	#endregion
}
