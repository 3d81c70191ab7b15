/*
 * Routes all game database requests through a static facade to one of two CorsairDBQueries
 * backends, chosen on every call by IsOnline. Backends answer with status strings or bools. The
 * manager turns those answers into changes in StatsManager and Global.LocalPlayerSystem, such as
 * parsed login fields, bought parts, XP and loaded ships. Coroutine requests are started on the
 * single instance stored in Awake, so that component must have awoken before any of them run. Part
 * creation, editing and deletion always use the online backend whatever IsOnline says.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DatabaseManager:MonoBehaviour
{
	public static bool IsOnline = true; //False = sqlite, true = php


	/// <summary>
	/// Read again on each access, so changing IsOnline redirects every later request without
	/// rebuilding anything.
	/// </summary>
	private static CorsairDBQueries CurrentDB { get { return IsOnline ? m_onlineDatabase : m_offlineDatabase; } }

	/// <summary>
	/// Both backends are built when the class is first used, even if only one is ever selected.
	/// </summary>
	private static CorsairDBQueries m_offlineDatabase = new DatabaseSQLite();
	private static CorsairDBQueries m_onlineDatabase = new DatabasePHP();
	
	private static DatabaseManager m_instance;

	/// <summary>
	/// Counts the 17 characters of the success prefix that come before the payload in server
	/// replies.
	/// </summary>
	private static int successLength = "done:successfull:".Length;
	
	/// <summary>
	/// Positions in the login info array. COUNT (6) is where the StatsManager stat-track values
	/// begin.
	/// </summary>
	public enum UserInfo
	{
        USER_ID = 0,
        SENS_X, 
		SENS_Y, 
		INVERT_Y, 
        MOUSE_STICK, 
        CONTROLLER_TYPE,
		COUNT
	};
	
	/// <summary>
	/// Parses the parts first, because the hangar catalog coroutine started next builds on them.
	/// Needs m_instance from Awake.
	/// </summary>
	public static void AddPartsToDictionary(string _partsString)
	{
		StatsManager.AddPartsToDictionary(_partsString);
		m_instance.StartCoroutine(StatsManager.InitPlayerHangarCatalog(false));
		Debug.Log("Finished loading all parts " + Time.time);
	}
	
	/// <summary>
	/// Replies containing "Error" are ignored apart from the log line. User ID 1 is the drone
	/// account, so its ships are loaded as drones and never mark the player's ships as loaded.
	/// </summary>
	public static void RequestPlayerShips(int _userID, string _playerShipsString)
	{
		if (!_playerShipsString.Contains("Error"))
        {
            if (_userID != 1)			
            {
                Global.LocalPlayerSystem.SyncShips(_playerShipsString, true);

                int[] lastShips = StatsManager.LastUsedShips;
				// Tutorial mode always selects ships 1 and 2, whatever was used last.
				if(Global.TutorialMode)
				{
					lastShips[0] = 1;
					lastShips[1] = 2;
				}
                Global.LocalPlayerSystem.ConvertShipIDToChosenShip(lastShips[0], lastShips[1]);
                StatsManager.PlayerShipsLoaded = true;
            }
            else
            {
                StatsManager.LoadDroneShips (_playerShipsString);
            }
        }
		Debug.Log ("End Load Player Ships " + Time.time);
	}

    void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// Yields once after starting the backend request. The ships arrive through the backend's own
    /// coroutine, not through this one.
    /// </summary>
    public static IEnumerator RequestPlayerShipsCoroutine(int _userID)
	{
        Debug.Log("Start Load Player Ships " + Time.time);
        m_instance.StartCoroutine(CurrentDB.RequestShipParts(_userID));
        yield return null;
	}

    /// <summary>
    /// Waits one frame before asking for the drone account's ships.
    /// </summary>
    public static IEnumerator RequestDroneShipsCoroutine()
    {
        yield return null;
        m_instance.StartCoroutine(CurrentDB.RequestShipParts(1)); // User 1 are drones (user ID must be 1 in non-Corsairs DB)
    }

	public static IEnumerator RequestAllPartStats(int _userID)
	{
		Debug.Log("Start Loading All Parts " + Time.time);
		yield return null;
		m_instance.StartCoroutine(CurrentDB.LoadAllPartStats());
	}

	/// <summary>
	/// userInfo starts as null and is filled by the backend through ref. It is parsed only on
	/// success.
	/// </summary>
	public static bool LogUser(string _userName, string _password, ref string _message)
    {
		Debug.Log("Start Log User" + Time.time);

        string[] userInfo = null;
        bool success = CurrentDB.LogUser(_userName, _password, ref _message, ref userInfo);

        if (success)
        {
            ParseLoggedUserInfo(userInfo);
        }

		Debug.Log("End Log User" + Time.time);
        return success;
    }
	
	/// <summary>
	/// Each int.Parse, float.Parse or Enum.Parse throws if its field is missing or malformed.
	/// </summary>
	private static void ParseLoggedUserInfo(string[] _userInfo)
	{
		Global.LocalPlayerSystem.UserDatabaseID = int.Parse(_userInfo[(int)UserInfo.USER_ID]);
		Global.LocalPlayerSystem.PlayerShipControls.RotSens.x = float.Parse (_userInfo[(int)UserInfo.SENS_X]);
		Global.LocalPlayerSystem.PlayerShipControls.RotSens.y = float.Parse (_userInfo[(int)UserInfo.SENS_Y]);
		Global.LocalPlayerSystem.InvertedAxis = int.Parse (_userInfo[(int)UserInfo.INVERT_Y]) == 1? true : false;
		Global.LocalPlayerSystem.IsMouseStickMode = int.Parse (_userInfo[(int)UserInfo.MOUSE_STICK]) == 1? true : false;
        Global.LocalPlayerSystem.Controller = (ControlsInput.ControllerType)Enum.Parse(typeof(ControlsInput.ControllerType), _userInfo[(int)UserInfo.CONTROLLER_TYPE]);
        // Runs after Controller is set, so controls input starts with the parsed controller type.
        ControlsInput.InitControlsInput();
        ControlsInput.LoadKeybinds();
        OptionsMenu.LoadAudioOptions();

		Global.LocalPlayerSystem.PlayerShipControls.Initialized = true;
		
		float[] statsTrack = new float[(int)StatsManager.StatTrackColumns.COUNT];
		for (int ii = 0; ii < statsTrack.Length; ii++)
		{
			// Stat ii comes from index COUNT+ii, so the first stat is at index 6.
			statsTrack[ii] = float.Parse ( _userInfo[(int)UserInfo.COUNT+ii] );
		}
        StatsManager.StatsTrack = statsTrack;
		// Last used ships come from local PlayerPrefs, not the server, and are 0 when a key was
		// never saved.
		StatsManager.StatsTrack[(int)StatsManager.StatTrackColumns.LAST_USED_SHIP_1] = PlayerPrefs.GetInt("LastUsedShip1");		
		StatsManager.StatsTrack[(int)StatsManager.StatTrackColumns.LAST_USED_SHIP_2] = PlayerPrefs.GetInt("LastUsedShip2");

        // The stat is a float and is truncated to an int.
        Global.LocalPlayerSystem.MaxShipInHangar = (int)StatsManager.StatsTrack[(int)StatsManager.StatTrackColumns.MAX_SHIP];
	}
	
	public static bool ApplyPreferences()
	{
			return CurrentDB.ApplyPreferences();
	}
	
	public static void SendEndGameStats(int _winState)
	{
		// Local stats change only after the backend confirms it saved them.
		if (CurrentDB.SendEndGameStats(_winState))
		{
			StatsManager.LocalProcessStats (_winState);
		}
	}
	
	public static string RegisterUser(string _user, string _password, string _confirmPassword, string _lastName, string _firstName, string _email)
	{
		return CurrentDB.RegisterUser(_user, _password, _confirmPassword, _lastName, _firstName, _email);
	}
	
	/// <summary>
	/// Offline always gives 0. Online, "done:successfull:150" drops the 17 prefix characters and
	/// returns 150.
	/// </summary>
	public static int ReceiveXP(int _xpAmount)
	{
		if (IsOnline)
		{
			string serverMessage = CurrentDB.ReceiveXP(_xpAmount);
			
			if (serverMessage.Contains("successfull:"))
			{
				string message = serverMessage.Substring(successLength,serverMessage.Length - successLength);
				return int.Parse(message);
			}
		}
		return 0;
	}
	
	public static void BuyPart(int _partID, int _partMark)
	{
		string serverMessage = CurrentDB.BuyPart(_partID, _partMark);
		
		if (serverMessage.Contains("successfull:"))
		{
			// Pilot rank rises by mark plus one, so buying mark 0 adds 1.
			StatsManager.CurrentPlayerPilotRank += _partMark + 1;
			PartInfo part = StatsManager.GetPart(_partID);
			part.BoughtMarks[_partMark] = true;
			part.Available = true;

			// Drops the prefix and the final character. What remains is "none" or a list of parts
			// to unlock.
			string messageEnd = serverMessage.Substring(successLength,serverMessage.Length - successLength - 1);
			if (messageEnd != "none")
			{
				StatsManager.UnlockParts(messageEnd);
			}
		}
		
		
	}
	
	
	public static void UpdatePlayerShips(string _allShipStrings)
	{
		if (CurrentDB.UpdatePlayerShips(_allShipStrings))
		{
			Debug.Log("All player ships are saved");
		}
	}


    public static bool AddPlayerShip(int _shipID, int[] _partsID, int[] _partsMark, string _shipName, int _shipSpecieID)
    {
        if (CurrentDB.AddPlayerShip(_shipID, _partsID, _partsMark, _shipName, _shipSpecieID))
        {
            Global.MessageBox.Show("Ship:" + _shipName + " has been added to database");
            Debug.Log("Ship:" + _shipName + " has been added to database");
            return true;
        }
        else
        {
            Global.MessageBox.Show("Could not add ship " + _shipName + " to database");
            Debug.LogError("Could not add ship " + _shipName + " to database");
            return false;
        }
    }

    public static bool DeletePlayerShip(int _shipID)
    {
        if (CurrentDB.DeletePlayerShip(_shipID))
        {
            Global.MessageBox.Show("Ship successfuly removed from database.");
            Debug.Log("Ship successfuly removed from database.");
            return true;
        }
        else
        {
            Global.MessageBox.Show("Could not delete ship from database");
            Debug.LogError("Could not delete ship from database");
            return false;
        }
    }
	
	public static string RetrievePartsFromDB(int _userDBID)
	{
		return CurrentDB.RetrievePartsFromDB (_userDBID);
	}
	
	
	/// <summary>
	/// Always uses the online backend and the named _db.
	/// </summary>
	public static bool CreateNewPart(string _partInfo, string _unlockedMarks, string _db)
	{
		return m_onlineDatabase.CreateNewPart(_partInfo, _unlockedMarks, _db);
	}
	
	public static string LoadPartData(int _shopID, string _db)
	{
		return m_onlineDatabase.LoadPartData (_shopID, _db);
	}
	
	public static bool SavePartModification(string _partInfo, string _markYinExist, string _markYanExist, string _db)
	{	
		return m_onlineDatabase.SavePartModifications (_partInfo, _markYinExist, _markYanExist, _db);
	}

	public static bool DeletePart(int _partID, string _db)
	{	
		return m_onlineDatabase.DeletePart (_partID,_db);
	}

	/// <summary>
	/// The cast holds because the offline backend is always built as DatabaseSQLite.
	/// </summary>
	void OnDestroy()
	{
		((DatabaseSQLite)m_offlineDatabase).Clear();
	}

}
