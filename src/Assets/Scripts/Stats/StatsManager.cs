/*
 * Holds shared part and player data as static state reached through one scene instance: a PartInfo
 * dictionary keyed by part ID, per-species part catalogs, drone ship info and a float array of
 * tracked player stats. Server text is parsed into PartInfo objects: '|' separates rows, ':'
 * separates columns positioned by RequestColumns, and each row fills one mark and one Yin/Yan mode
 * of a part, merging rows for the same ID into one entry. Awake must run before any static member
 * is used, because it sets the instance they all dereference. InitPlayerHangarCatalog builds
 * catalogs only from parts already in the dictionary, so AddPartsToDictionary has to run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class StatsManager : MonoBehaviour
{
	/// <summary>
	/// Part types as named in the data; the PART_TYPE column is parsed into this enum by name, and
	/// the value indexes PATH_TO_PARTS_DB_TYPES. COUNT sizes the type dimension of each species
	/// catalog.
	/// </summary>
	public enum BDPartsEnum
	{
		HULL = 0,
		COCKPIT,
		WINGS,
		THRUSTERS,
		MAIN_WEAPON,
		WING_WEAPON,
		POWER_CORE,
		SHIELD_GENERATOR,
		MAIN_COMPUTER,
		WEAPON_CONTROL_UNIT,
		DEVICE,
		ADD_ON,
		CARRIER_TURRET,
		COUNT
	}

	/// <summary>
	/// Column positions inside one ':'-split row. PART_FIRST_STAT starts a run of
	/// Stats.StatsID.COUNT stat columns read by ParsePartStats.
	/// </summary>
	enum RequestColumns
	{
		PART_ID = 0,
		PART_SPECIES_ORIGIN = 1,
		PART_TYPE = 2,
		PART_NAME = 3,
		PART_KEYWORD = 4,
		PART_RANK = 5,
		PART_SPECIES_COMPATIBILITY = 6,

		PART_REQ_MK1 = 7,
		PART_REQ_MK2 = 8,
		PART_REQ_MK3 = 9,
		PART_REQ_MK4 = 10,
		PART_REQ_PARTS = 11,

		PART_ID2			= 12,
		PART_MARK			= 13,
		PART_MARK_NAME		= 14,
		PART_DESCRIPTION	= 15,
		PART_SHORT_DESC		= 16,
		PART_MODE			= 17,
		PART_DAMAGE_TYPES	= 18,
		PART_FIRST_STAT		= 19,

		PART_BOUGHT_MARKS   = 57,
		PART_XP             = 58,
	}

	/// <summary>
	/// Indices into StatsTrack; StatTrackColumnsNames lists labels in the same order.
	/// </summary>
	public enum StatTrackColumns
	{
		USER_ID = 0,
		CREDITS,
		PILOT_RANK,
		MAX_SHIP,
		LAST_USED_SHIP_1,
		LAST_USED_SHIP_2,
		NB_WIN,
		NB_LOSS,
		NB_DRAW,
		COUNT,
	}

	/// <summary>
	/// Stays null until assigned elsewhere; LocalProcessStats and LastUsedShips index it directly,
	/// so it must be filled before either is used.
	/// </summary>
	public static float[] StatsTrack = null;

	static int m_currentPlayerCredits = 0;
	public static int CurrentPlayerCredits { get { return m_currentPlayerCredits; } set { m_currentPlayerCredits = value; } }

	static int m_currentPlayerPilotRank = 0;
	public static int CurrentPlayerPilotRank { get { return m_currentPlayerPilotRank; } set { m_currentPlayerPilotRank = value; } }

	static int m_currentPlayerNbWin = 0, m_currentPlayerNbLoss = 0, m_currentPlayerNbDraw = 0;

	// catalog[specie][partType][]
	static int[][][] m_partCatalog = new int[4][][];
	/// <summary>
	/// Outer index is a 0-based species (the compatibility value minus 1); inner arrays are filled
	/// by InitPlayerHangarCatalog.
	/// </summary>
	public static int[][][] PartCatalog { get { return m_partCatalog; } }

	// catalog[specie][drone_index]
	static int[][] m_drones = new int[4][];
	public static int[][] Drones { get { return m_drones;} }

	/// <summary>
	/// LoadDroneShips replaces this array outright, so the initial four empty slots are discarded
	/// once drones load.
	/// </summary>
	static ShipInfo[] m_dronesInfo = new ShipInfo[4];
	public static ShipInfo[] DronesInfo { get { return m_dronesInfo; } }

	static bool m_statsLoadedOnLogin = false;
	public static bool StatsLoadedOnLogin
	{ 
		get
		{
			return m_statsLoadedOnLogin;
		}
		
		set
		{
			m_statsLoadedOnLogin = value;
		}
	}
	
	/// <summary>
	/// Instance field reached by the static methods through m_instance; a null m_instance makes
	/// every lookup throw.
	/// </summary>
	Dictionary<int, PartInfo> m_partDictionary = new Dictionary<int, PartInfo>();

	static bool m_catalogInitialized = false;
	static bool m_playerShipsLoaded = false;
	public static bool PlayerShipsLoaded
	{ 
		get
		{
			return m_playerShipsLoaded;
		}
		
		set
		{
			m_playerShipsLoaded = value;
		}
	}

	public static string[] PATH_TO_PARTS			= { PATH_HULLS, PATH_COCKPITS, PATH_WINGS, PATH_THRUSTERS, PATH_POWER_CORES, PATH_SHIELDS, PATH_MAIN_COMPUTERS, PATH_WEAPON_CONTROL_UNITS, PATH_SPECIES_ABILITIES, PATH_SPECIAL_ABILITIES, PATH_WEAPONS, PATH_WEAPONS, 	PATH_WEAPONS };
	/// <summary>
	/// Indexed by BDPartsEnum: both weapon types map to the weapons folder, DEVICE to species
	/// abilities and ADD_ON to special abilities. CARRIER_TURRET has no entry, which is why turrets
	/// skip LoadPrefabInfo.
	/// </summary>
	public static string[] PATH_TO_PARTS_DB_TYPES	= { PATH_HULLS, PATH_COCKPITS, PATH_WINGS, PATH_THRUSTERS, PATH_WEAPONS, PATH_WEAPONS, PATH_POWER_CORES, PATH_SHIELDS, PATH_MAIN_COMPUTERS, PATH_WEAPON_CONTROL_UNITS, PATH_SPECIES_ABILITIES, PATH_SPECIAL_ABILITIES };
	public static int[] BasicPartTypeID				= { 10000, 11000, 12000, 13000, 14000, 15000, 16000, 17000, 18000, 19000, 20000, 21000 };
	public static string[] StatTrackColumnsNames	= { "User ID", "Credits", "Pilot Rank", "Maximum Ship Capacity", "Last used ship 1", "Last used ship 2", "Wins", "Losses", "Draws", "Count" };

	/// <summary>
	/// The arrays above can name these constants before their declaration because const values are
	/// substituted at compile time.
	/// </summary>
	public const string PATH_HULLS					= "_Parts/_Hulls/";
	public const string PATH_COCKPITS				= "_Parts/_Cockpits/";
	public const string PATH_WINGS					= "_Parts/_Wings/";
	public const string PATH_THRUSTERS				= "_Parts/_Thrusters/";
	public const string PATH_WEAPONS				= "_Parts/_Weapons/";
	public const string PATH_POWER_CORES			= "_Parts/_PowerCores/";
	public const string PATH_SHIELDS				= "_Parts/_Shields/";
	public const string PATH_MAIN_COMPUTERS			= "_Parts/_MainComputers/";
	public const string PATH_WEAPON_CONTROL_UNITS	= "_Parts/_WeaponControlUnits/";
	public const string PATH_SPECIES_ABILITIES		= "_Parts/_Species/";
	public const string PATH_SPECIAL_ABILITIES		= "_Parts/_SpecialAbilites/";
	
	static StatsManager m_instance;


		
	/// <summary>
	/// Each Awake overwrites the instance, so the most recently woken component is the one every
	/// static call uses.
	/// </summary>
	void Awake()
	{
		m_instance = this;

		InitCatalog();
	}
		
	/// <summary>
	/// Gives each of the four species an array of BDPartsEnum.COUNT slots; the slots stay null
	/// until InitPlayerHangarCatalog fills them.
	/// </summary>
	static void InitCatalog()
	{
		for(int i =0; i < m_partCatalog.Length; ++i)
		{
			m_partCatalog[i] = new int[(int)BDPartsEnum.COUNT][];
		}

		m_catalogInitialized = true;
	}
	
	void OnDelete()
	{
		if(m_instance)
		{
			m_instance = null;
		}
	}
		
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Coroutine that waits one frame, then groups the IDs of available, non-turret parts by
	/// species and Part.PartTypeIDs slot and stores them as arrays in m_partCatalog.
	/// </summary>
	public static IEnumerator InitPlayerHangarCatalog(bool _debug = false)
	{
		Debug.Log("Init catalogue");
		Debug.Log("Start InitCatalogue " + Time.time);
		yield return null;

		if(!m_catalogInitialized)
		{
			InitCatalog();
		}

		// Lists gather IDs per species and slot, then are frozen into arrays at the end.
		List<int>[][] m_partPerSpeciePerTypeBuffer = new List<int>[4][];

		for(int i =0; i < m_partPerSpeciePerTypeBuffer.Length; ++i)
		{
			m_partPerSpeciePerTypeBuffer[i] = new List<int>[(int)BDPartsEnum.COUNT];
		}

		string[] partCompatibility = null;
		int partTypeID = 0, specieID = 0;
		
		foreach(PartInfo part in m_instance.m_partDictionary.Values)
		{
			// Available is set by ParseUnlockAndAvailabality only when some mark is bought, so
			// locked parts never reach the catalog.
			if(part.PartType != (int)BDPartsEnum.CARRIER_TURRET && part.Available)
			{
				if(part.PartType != (int)BDPartsEnum.WING_WEAPON)
				{
					// Maps the type by enum member name; PartTypeIDs has no plain wing-weapon
					// member, so that type goes to the WING_WEAPON1 slot instead.
					partTypeID = (int)Enum.Parse (typeof(Part.PartTypeIDs), ((StatsManager.BDPartsEnum)part.PartType).ToString ());
				}
				else
				{
					partTypeID = (int)Part.PartTypeIDs.WING_WEAPON1;
				}

				if(part.PartCompability != null && part.PartCompability != string.Empty)
				{
					partCompatibility = part.PartCompability.Split(';');
					
					for(int i=0; i < partCompatibility.Length; ++i)
					{
						// Compatibility values are 1-based: "1;3" puts the part in species 0 and
						// species 2.
						specieID = int.Parse(partCompatibility[i]) - 1;
						
						if(m_partPerSpeciePerTypeBuffer[specieID][partTypeID] == null)
						{
							m_partPerSpeciePerTypeBuffer[specieID][partTypeID] = new List<int>();
						}

						m_partPerSpeciePerTypeBuffer[specieID][partTypeID].Add(part.PartID);
					}
				}
			}
		}
		
		for(int i = 0; i < m_partPerSpeciePerTypeBuffer.Length; ++i)
		{
			// Both wing-weapon slots share one list, so they end up with arrays of identical
			// contents.
			m_partPerSpeciePerTypeBuffer[i][(int)Part.PartTypeIDs.WING_WEAPON2] = m_partPerSpeciePerTypeBuffer[i][(int)Part.PartTypeIDs.WING_WEAPON1];

			for(int j = 0; j < m_partPerSpeciePerTypeBuffer[i].Length; ++j)
			{
				// Slots with no parts become empty arrays rather than null, so callers can iterate
				// without null checks.
				m_partCatalog[i][j] = m_partPerSpeciePerTypeBuffer[i][j] != null ? m_partPerSpeciePerTypeBuffer[i][j].ToArray() : new int[0];
			}
		}
		
		Debug.Log("End InitCatalogue " + Time.time);
	}
	
	/// <summary>
	/// Returns the ';'-joined IDs not in the dictionary, skipping 0. With 5 known: {5, 0, 7} gives
	/// "7"; with neither known it gives "5;7"; all known gives an empty string.
	/// </summary>
	public static string FindUnknownParts(int[] _partIDs)
	{
		string buffer = string.Empty;

		int partID = -1;

		for(int i =0; i < _partIDs.Length; ++i)
		{
			partID = _partIDs[i];
			if(partID != 0 && !m_instance.m_partDictionary.ContainsKey(partID))
			{
				if(buffer.Length > 0) 
					buffer += ";";
				
				buffer += _partIDs[i].ToString();
			}
		}

		return buffer;
	}

	/// <summary>
	/// Parses each '|' row with merging on, so rows carrying other marks or modes of a known part
	/// update its existing entry.
	/// </summary>
	public static void AddPartsToDictionary(string _stringStats)
	{
		if(_stringStats != string.Empty)
		{
			string[] whole = _stringStats.Split('|');
			string[] single = null;
			PartInfo newPart = null;

			for(int i = 0; i < whole.Length; ++i)
			{
				single = whole[i].Split(':');

				newPart = ConvertStringToPartInfo(single, true);

				// BoughtMarks is null only on a newly created PartInfo, so unlock data is read
				// once per part.
				if(newPart.BoughtMarks == null)
				{
					ParseUnlockAndAvailabality(ref newPart, single);
				}

				if(newPart.PartType != (int)BDPartsEnum.CARRIER_TURRET)
				{
					newPart.RefineStats();
				}

				// A part already present with Yin stats was updated in place by
				// ConvertStringToPartInfo, so only new PartInfo objects are inserted here.
				if(!m_instance.m_partDictionary.ContainsKey(newPart.PartID) || m_instance.m_partDictionary[newPart.PartID].PartStatsYin == null)
				{
					m_instance.m_partDictionary.Add(newPart.PartID, newPart);
				}
			}	
		}

		// Set even when the input string is empty.
		StatsLoadedOnLogin = true;
	}

	/// <summary>
	/// Feeds each row into the same PartInfo, so stats from all rows accumulate while header fields
	/// end up as the last row's values.
	/// </summary>
	public static PartInfo ConvertStringToPartInfo(string _partInfoData, bool _addToDictionary = false)
	{
		string[] whole = _partInfoData.Split('|');
		PartInfo newPart = null;

		for(int i = 0; i < whole.Length; ++i)
		{
			string[] single = whole[i].Split(":".ToCharArray()[0]);
			
			newPart = ConvertStringToPartInfo(single, false, newPart);
		}

		return newPart;
	}
	
	public static PartInfo ConvertStringToPartInfo(string[] partInfoData, bool _addToDictionary = false, PartInfo _newPart = null)
	{
		int partID = int.Parse(partInfoData[(int)RequestColumns.PART_ID]);

		PartInfo newPart = null;
		// Creates a new PartInfo when not merging and none was passed in, or when merging and the
		// ID is unknown or has no Yin stats; otherwise reuses the dictionary entry when merging,
		// or _newPart when not.
		if((!_addToDictionary && _newPart == null) || (_addToDictionary && (!m_instance.m_partDictionary.ContainsKey(partID) || m_instance.m_partDictionary[partID].PartStatsYin == null)))
		{
			newPart = new PartInfo();
		}
		else if(_addToDictionary)
		{
			newPart = m_instance.m_partDictionary[partID];
		}
		else 
		{
			newPart = _newPart;
		}
			
		newPart.PartID = partID;
		
		// Species origin is 1-based in the data and stored 0-based.
		newPart.SpeciesOrigin 			= (Part.SpeciesID) (int.Parse(partInfoData[(int)RequestColumns.PART_SPECIES_ORIGIN]) - 1);
		
		newPart.PartName 				= partInfoData[(int)RequestColumns.PART_NAME];
		newPart.PartKeyword 			= partInfoData[(int)RequestColumns.PART_KEYWORD];
		newPart.PartRank 				= int.Parse(partInfoData[(int)RequestColumns.PART_RANK]);
		
		newPart.PartType 				= (int)Enum.Parse(typeof(StatsManager.BDPartsEnum), partInfoData[(int)RequestColumns.PART_TYPE]);
		newPart.PartCompability 		= partInfoData[(int)RequestColumns.PART_SPECIES_COMPATIBILITY];

		// check if requirement are already filled for that part
		if(newPart.PartReq == null)
		{
			ParsePartRequirement(ref newPart, partInfoData);
		}
		
		// An empty PART_ID2 means the row holds no mark data, so only the header fields are
		// applied.
		if(partInfoData[(int)RequestColumns.PART_ID2] != string.Empty)
		{
			int markIndex = (int)Enum.Parse(typeof(Stats.Marks), partInfoData[(int)RequestColumns.PART_MARK]);
			// Any mode text other than "Yin" is treated as Yan.
			int yinYan = partInfoData[(int)RequestColumns.PART_MODE] == Stats.PartMode.Yin.ToString() ? (int)Stats.PartMode.Yin : (int)Stats.PartMode.Yan;
			
			newPart.PartMarkName[markIndex]					= partInfoData[(int)RequestColumns.PART_MARK_NAME];
			newPart.PartDescription[markIndex] 				= partInfoData[(int)RequestColumns.PART_DESCRIPTION];
			newPart.PartShortDescription[markIndex] 		= partInfoData[(int)RequestColumns.PART_SHORT_DESC];

			ParseDamageTypes(newPart, partInfoData, markIndex, yinYan);

 			ParsePartStats(newPart, partInfoData, markIndex, yinYan);
		}

		// Turrets have no resource folder in PATH_TO_PARTS_DB_TYPES, so their prefab is not
		// loaded.
		if(newPart.PartType != (int)BDPartsEnum.CARRIER_TURRET)
		{
			LoadPrefabInfo(ref newPart);
		}

		return newPart;
	}

	/// <summary>
	/// Required parts are a ';' list of IDs, with an empty column giving an empty array. Each of
	/// the four mark columns holds "xp;price": "200;1500" gives MarkXP 200 and MarkPrice 1500.
	/// </summary>
	static void ParsePartRequirement(ref PartInfo _part, string[] _partInfo)
	{
		PartInfo.PartRequirement req = new PartInfo.PartRequirement();

		req.MarkPrice = new int[4];
		req.MarkXP = new int[4];

		if(_partInfo[(int)RequestColumns.PART_REQ_PARTS].Length > 0)
		{
			string[] partsReq = _partInfo[(int)RequestColumns.PART_REQ_PARTS].Split(';');
			req.ReqParts = new int[partsReq.Length];

			for(int i = 0; i < partsReq.Length; ++i)
			{
				Debug.Log (partsReq[i]);
				req.ReqParts[i] = int.Parse(partsReq[i]);
			}
		}
		else
		{
			req.ReqParts = new int[0];
		}

		string[] buffer = null;

		for(int i = 0; i < 4; ++i)
		{
			buffer = _partInfo[(int)RequestColumns.PART_REQ_MK1 + i].Split(';');
			req.MarkXP[i] = int.Parse(buffer[0]);
			req.MarkPrice[i] = int.Parse(buffer[1]);
		}

		_part.PartReq = req;
	}

	/// <summary>
	/// Bought marks are four ';'-separated bools. "true;false;false;false" marks the part Unlocked
	/// and Available with only mark 1 bought; an empty column leaves it locked with all four false.
	/// An empty XP column leaves MasteryPoints unchanged.
	/// </summary>
	static void ParseUnlockAndAvailabality(ref PartInfo _part, string[] _partInfo)
	{
		string[] split = null;

		if(_partInfo[(int)RequestColumns.PART_BOUGHT_MARKS] != string.Empty)
		{
			_part.Unlocked = true;

			split = _partInfo[(int)RequestColumns.PART_BOUGHT_MARKS].Split(';');
			
			if(_partInfo[(int)RequestColumns.PART_BOUGHT_MARKS].Contains("true"))
			{
				_part.Available = true;
			}
		}

		_part.BoughtMarks = new bool[4];

		if(_partInfo[(int)RequestColumns.PART_BOUGHT_MARKS] != string.Empty)
		{
			for(int i = 0; i < 4; ++i)
			{
				if(_partInfo[(int)RequestColumns.PART_BOUGHT_MARKS] != string.Empty)
				{
					_part.BoughtMarks[i] = bool.Parse(split[i]);
				}
				else
				{
					_part.BoughtMarks[i] = false;
				}
			}
		}

		if(_partInfo[(int)RequestColumns.PART_XP] != string.Empty)
		{
			_part.MasteryPoints = int.Parse(_partInfo[(int)RequestColumns.PART_XP]);
		}
	}

	/// <summary>
	/// Picks the Yin or Yan stat table, flags that mark as loaded, then reads Stats.StatsID.COUNT
	/// values starting at PART_FIRST_STAT into the row for the mark. The tables must already be
	/// allocated by PartInfo.
	/// </summary>
	static void ParsePartStats(PartInfo _partInfo, string[] _partInfoData, int _mark, int _mode)
	{
		float[][] refToStats = _mode == (int)Stats.PartMode.Yin ? _partInfo.PartStatsYin : _partInfo.PartStatsYan;

		if(_mode == (int)Stats.PartMode.Yin)
		{
			refToStats = _partInfo.PartStatsYin;
			_partInfo.PartStatsYinLoaded[_mark] = true;
		}
		else
		{
			refToStats = _partInfo.PartStatsYan;
			_partInfo.PartStatsYanLoaded[_mark] = true;
		}
		
		for(int i = 0; i < (int)Stats.StatsID.COUNT; ++i)
		{
			refToStats[_mark][i] = float.Parse(_partInfoData[(int)RequestColumns.PART_FIRST_STAT + i]);

			// request value *10
			if(i >= (int)Stats.StatsID.ROLL_SPEED && i <= (int)Stats.StatsID.AIM_VELOCITY)
			{
				// These stats arrive multiplied by ten, so a value of "35" is stored as 3.5.
				refToStats[_mark][i] *= 0.1f;
			}
		}
	}

	/// <summary>
	/// Builds the resource path from the type folder and ID, so hull 10042 loads
	/// "_Parts/_Hulls/10042". It copies the visual's name and, when the prefab has a FiringSystem,
	/// its weapon type.
	/// </summary>
	static void LoadPrefabInfo(ref PartInfo _part)
	{
		string visualRef = PATH_TO_PARTS_DB_TYPES[_part.PartType] + _part.PartID;

		Part partRef = Resources.Load(visualRef, typeof(Part)) as Part;
		_part.PartVisualName = partRef.PartsVisuals ? partRef.PartsVisuals.name : string.Empty;

		FiringSystem firingRef = partRef.GetComponent<FiringSystem>();

		if(firingRef != null)
		{
			_part.WeaponTypeID = (int)firingRef.WeaponType;
		}

		partRef = null;
	}

	/// <summary>
	/// Column 18 is a damage-type bit mask. The raw value is kept, and each bit set below
	/// BaseDTypesCount becomes one enum entry: 5 sets bits 0 and 2, giving types 0 and 2. Unlike
	/// the stat tables, these arrays are indexed by mode first, then mark.
	/// </summary>
	public static void ParseDamageTypes(PartInfo _newPart, string[] _partInfo, int _mark, int _mode)
	{
		List<int> damageTypes = new List<int>();
		
		int loadedValue = int.Parse(_partInfo[18]);
		_newPart.BinaryDamageTypes[_mode][_mark] = loadedValue;
		
		for(int i = 0; i < DamageTypeManager.BaseDTypesCount; ++i)
		{
			if((loadedValue & (1 << i)) != 0)
			{
				damageTypes.Add(i);
			}
		}
		
		_newPart.DamageTypes[_mode][_mark] = new DamageTypeManager.DamageTypes[damageTypes.Count];

		for(int i = 0; i < damageTypes.Count; ++i)
		{
			_newPart.DamageTypes[_mode][_mark][i] = (DamageTypeManager.DamageTypes)damageTypes[i];
		}
	}
	
	public static void LoadDroneShips(string _dronePartsList)
	{
		ShipInfo[] ships = Global.LocalPlayerSystem.StringToShipInfoArray(_dronePartsList, true);

		m_dronesInfo = ships;
	}
	
	/// <summary>
	/// Marks each ';'-listed ID as Unlocked; IDs missing from the dictionary are ignored and
	/// Available is left as it was.
	/// </summary>
	public static void UnlockParts(string _partString)
	{
		Debug.Log("Unlocked new part: " + _partString);

		string[] parts = _partString.Split(';');

		int partID = -1;

		for(int i = 0; i < parts.Length; ++i)
		{
			partID = int.Parse(parts[i]);
			
			if(m_instance.m_partDictionary.ContainsKey(partID))
			{
				m_instance.m_partDictionary[partID].Unlocked = true;
			}
		}

	}

	// to prevent this function to be called multiple times and give multiple time the xp we have a list of already processed
	static List<int> m_alreadyReceivedXP = new List<int>();
	/// <summary>
	/// Splits XP with integer division, so 1000 over 12 parts gives 83 each and the remainder is
	/// dropped. Parts on both chosen ships are credited; empty slots (ID 0) and unknown IDs are
	/// skipped.
	/// </summary>
	public static void UpdatePartMasteryPoints(int _xpAmount, int _nbParts)
	{
		// Cleared on every call, so the list only keeps a part shared by both ships from being
		// credited twice within one call.
		m_alreadyReceivedXP.Clear();

		int splitXP = _xpAmount / _nbParts;

		ShipInfo ship1 = Global.LocalPlayerSystem.PlayerShipsHangar[Global.LocalPlayerSystem.ChosenShipsIndex[0]];
		ShipInfo ship2 = Global.LocalPlayerSystem.PlayerShipsHangar[Global.LocalPlayerSystem.ChosenShipsIndex[1]];

		PartInfo partRef = null;

		for(int i = 0; i < (int)Part.PartTypeIDs.COUNT; ++i)
		{
			if(ship1.Parts[i].ID != 0 && !m_alreadyReceivedXP.Contains(ship1.Parts[i].ID) && m_instance.m_partDictionary.ContainsKey(ship1.Parts[i].ID))
			{
				partRef = m_instance.m_partDictionary[ship1.Parts[i].ID];
				partRef.MasteryPoints += splitXP;
				m_alreadyReceivedXP.Add(ship1.Parts[i].ID);
			}
			
			if(ship2.Parts[i].ID != 0 && !m_alreadyReceivedXP.Contains(ship2.Parts[i].ID) && m_instance.m_partDictionary.ContainsKey(ship2.Parts[i].ID))
			{
				partRef = m_instance.m_partDictionary[ship2.Parts[i].ID];
				partRef.MasteryPoints += splitXP;
				m_alreadyReceivedXP.Add(ship2.Parts[i].ID);
			}
		}
	}
	
	/// <summary>
	/// Adds 100, 50 or 80 credits for a win, loss or draw and increments the matching counter; any
	/// other state changes nothing.
	/// </summary>
	public static void LocalProcessStats(int _winState)
	{
		if(_winState == (int)GameStatusManager.WinStates.WIN )
			StatsTrack[(int)StatTrackColumns.CREDITS] += 100;
		else if(_winState == (int)GameStatusManager.WinStates.LOSS )
			StatsTrack[(int)StatTrackColumns.CREDITS] += 50;
		else if(_winState == (int)GameStatusManager.WinStates.DRAW )
			StatsTrack[(int)StatTrackColumns.CREDITS] += 80;


		if(_winState == (int)GameStatusManager.WinStates.WIN )
			StatsTrack[(int)StatTrackColumns.NB_WIN]++;
		else if(_winState == (int)GameStatusManager.WinStates.LOSS )
			StatsTrack[(int)StatTrackColumns.NB_LOSS]++;
		else if(_winState == (int)GameStatusManager.WinStates.DRAW )
			StatsTrack[(int)StatTrackColumns.NB_DRAW]++;
	}
	
	/// <summary>
	/// Clears parts and both loaded flags; the species catalogs keep their arrays until
	/// InitPlayerHangarCatalog rebuilds them.
	/// </summary>
	public static void ResetDictionary()
	{
		m_playerShipsLoaded = false;

		m_instance.m_partDictionary.Clear();
		m_statsLoadedOnLogin = false;
	}
	
	/// <summary>
	/// _mark is 1-based, so mark 1 reads row 0. The outputs refer to the stored arrays, so writing
	/// to them changes the dictionary's stats; on a miss they are left unchanged and false is
	/// returned.
	/// </summary>
	public static bool GetPartStats(int _partID, int _mark, ref float[] _yinStats, ref float[] _yanStats)
	{
		bool found = false;

		if(m_instance.m_partDictionary.ContainsKey(_partID))
		{
			float[][] refYinStats = m_instance.m_partDictionary[_partID].PartStatsYin;
			float[][] refYanStats = m_instance.m_partDictionary[_partID].PartStatsYan;
			
			_yinStats = refYinStats[_mark-1];
			_yanStats = refYanStats[_mark-1];

			found = true;
		}

		return found;
	}

	/// <summary>
	/// Turrets are read from the Yin table only.
	/// </summary>
	public static bool GetTurretStats(int _turretID, int _mark, ref float[] _stats)
	{
		bool found = false;
		
		if(m_instance.m_partDictionary.ContainsKey(_turretID))
		{
			float[][] refStats = m_instance.m_partDictionary[_turretID].PartStatsYin;

			_stats = refStats[_mark-1];

			found = true;
		}

		return found;
	}

	public static PartInfo GetPart(int _partID)
	{
		PartInfo result = null;

		if(m_instance.m_partDictionary.ContainsKey(_partID))
		{
			result = m_instance.m_partDictionary[_partID];
		}
		else
		{
			Debug.Log("Part:" + _partID + " is not present in the dictionary");
		}

		return result;
	}

	/// <summary>
	/// Maps a ship slot to its data type; both wing-weapon slots give WING_WEAPON, and any
	/// unmatched index falls back to HULL.
	/// </summary>
	public static int PartPartTypeToDBPartType(int _partTypeIndex)
	{
		BDPartsEnum result = BDPartsEnum.HULL;

		switch(_partTypeIndex)
		{
		case (int)Part.PartTypeIDs.HULL:
			result = BDPartsEnum.HULL;
			break;		
		case (int)Part.PartTypeIDs.COCKPIT:
			result = BDPartsEnum.COCKPIT;
			break;		
		case (int)Part.PartTypeIDs.WINGS:
			result = BDPartsEnum.WINGS;
			break;		
		case (int)Part.PartTypeIDs.THRUSTERS:
			result = BDPartsEnum.THRUSTERS;
			break;		
		case (int)Part.PartTypeIDs.POWER_CORE:
			result = BDPartsEnum.POWER_CORE;
			break;		
		case (int)Part.PartTypeIDs.SHIELD_GENERATOR:
			result = BDPartsEnum.SHIELD_GENERATOR;
			break;
		case (int)Part.PartTypeIDs.MAIN_COMPUTER:
			result = BDPartsEnum.MAIN_COMPUTER;
			break;
		case (int)Part.PartTypeIDs.WEAPON_CONTROL_UNIT:
			result = BDPartsEnum.WEAPON_CONTROL_UNIT;
			break;
		case (int)Part.PartTypeIDs.DEVICE:
			result = BDPartsEnum.DEVICE;
			break;
		case (int)Part.PartTypeIDs.ADD_ON:
			result = BDPartsEnum.ADD_ON;
			break;
		case (int)Part.PartTypeIDs.MAIN_WEAPON:
			result = BDPartsEnum.MAIN_WEAPON;
			break;
		case (int)Part.PartTypeIDs.WING_WEAPON1:
			result = BDPartsEnum.WING_WEAPON;
			break;
		case (int)Part.PartTypeIDs.WING_WEAPON2:
			result = BDPartsEnum.WING_WEAPON;
			break;
		}
		
		return (int)result;
	}

	/// <summary>
	/// Builds a new two-element array on each read, truncating the stored floats to int.
	/// </summary>
	public static int[] LastUsedShips{ get { return new int[2]{ (int)StatsTrack[(int)StatTrackColumns.LAST_USED_SHIP_1], (int)StatsTrack[(int)StatTrackColumns.LAST_USED_SHIP_2] }; } }
}
