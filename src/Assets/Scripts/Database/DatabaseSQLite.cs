/*
 * Reads and writes a local SQLite database file through Mono.Data.Sqlite, implementing the
 * CorsairDBQueries operations for the local user. Each database method opens the connection with
 * OpenDB, builds a command in the shared m_dbcmd field, reads rows through the shared m_reader
 * field, and releases them with CloseDB in a finally block, so these fields belong to one call at
 * a time. Row data is flattened into delimited strings, with ":" or "," between fields and "|"
 * between rows or groups, which are either returned or forwarded to DatabaseManager. Database
 * errors are logged with Debug.LogError and reported as false or as a partial or empty string. The
 * operations that do not apply to a local database throw instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

/// <summary>
/// 
/// a DatabaseSQLite is the kind of object performing a wide variety of functions related to a database and its queries
/// 
/// /!\ note : when this object is referenced in a yield, the script must be a MonoBehaviour
/// </summary>
public class DatabaseSQLite : CorsairDBQueries
{
	// Components
    private IDbConnection m_dbcon;
    /// <summary>
    /// Command of the call in progress; each method replaces it with a new command, and CloseDB
    /// disposes it and resets it to null.
    /// </summary>
    private IDbCommand m_dbcmd;
    /// <summary>
    /// Reader of the query in progress; CloseDB disposes and closes it, then sets it to null.
    /// </summary>
    private IDataReader m_reader;

    // attributes
    private string m_dbPath = "Resources";
    /// <summary>
    /// Joined to m_dbPath as "Resources/Corsair_SQLite.goddb", a relative path that resolves
    /// against the process's current working directory.
    /// </summary>
    private string m_dbName = "Corsair_SQLite.goddb";
    /// <summary>
    /// The 13 player-ship part slots in the order used by the ';'-separated part lists in
    /// UpdatePlayerShips; index j here pairs with the mark column at the same index in
    /// PARTS_MARK_DB_COLUMN.
    /// </summary>
    private string[] PARTS_ID_DB_COLUMN = new string[13] { "FK_hullID", "FK_cockpitID", "FK_wingsID", "FK_thrustersID", "FK_powerCoreID", "FK_shieldGeneratorID", "FK_mainComputerID", "FK_weaponControlUnitID", "FK_speciesPartID", "FK_addOnID", "FK_mainWeaponID", "FK_wingWeapon1ID", "FK_wingWeapon2ID" };
    /// <summary>
    /// Mark columns matching PARTS_ID_DB_COLUMN slot by slot, so both arrays must stay the same
    /// length and order.
    /// </summary>
    private string[] PARTS_MARK_DB_COLUMN = new string[13] { "hullMark", "cockpitMark", "wingsMark", "thrustersMark", "powerCoreMark", "shieldGeneratorMark", "mainComputerMark", "weaponControlUnitMark", "speciesPartMark", "addOnMark", "mainWeaponMark", "wingWeapon1Mark", "wingWeapon2Mark" };

    /// <summary>
    /// Creates the connection object only on first use and reuses it afterwards, because CloseDB
    /// closes m_dbcon but does not null it; only Clear forces a new connection object and a new
    /// file check.
    /// </summary>
    private void OpenDB()
    {
		if(m_dbcon==null)
		{
			// The check uses the full path while the connection string uses the relative one; both
			// resolve against the same working directory, so they name the same file.
			if (File.Exists(Path.GetFullPath(m_dbPath + "/" + m_dbName)))
			{
	            // open the sqlite database
	            m_dbcon = (IDbConnection) new Mono.Data.Sqlite.SqliteConnection("URI=file:" + m_dbPath + "/" + m_dbName);
	        }
	        else
	        {
	            // Every caller invokes OpenDB inside its try block, so this exception ends up
	            // logged by Debug.LogError rather than propagating.
	            throw new System.Exception("Could not find local database");
	        }
		}
		
        // Open runs on every call, including when a connection closed by an earlier CloseDB is
        // being reused.
        m_dbcon.Open();
    }

    /// <summary>
    /// Adds a named parameter to the current command
    /// </summary>
    private void AddParameter(string _name, object _value)
    {
        // Binds to the current m_dbcmd, so it must be called after CreateCommand and before the
        // command executes.
        IDbDataParameter parameter = m_dbcmd.CreateParameter();
        parameter.ParameterName = _name;
        // A null value is sent as DBNull.Value so the parameter binds as SQL NULL instead of
        // failing.
        parameter.Value = _value ?? System.DBNull.Value;
        m_dbcmd.Parameters.Add(parameter);
    }

    /// <summary>
    /// Closes the database
    /// </summary>
    public void CloseDB()
    {
		// Releases resources in the reverse of creation order: reader, then command, then
		// connection. Each field is checked first so it is harmless after a failed or partial
		// call.
		if(m_reader!=null)
		{
        	m_reader.Dispose();
        	m_reader.Close();
		}
        m_reader = null;
		
		if(m_dbcmd!=null)
		{
        	m_dbcmd.Dispose();
		}
        m_dbcmd = null;
		
		// The connection is closed but kept in m_dbcon so the next OpenDB can reopen the same
		// object.
		if(m_dbcon!=null)
		{
	        m_dbcon.Dispose();
	        m_dbcon.Close();
		}
    }
	
	/// <summary>
	/// Closes everything and drops the connection, so the next OpenDB checks the file again and
	/// builds a new connection.
	/// </summary>
	public void Clear()
	{
		CloseDB();
		m_dbcon = null;
	}

    /// <summary>
    /// Log the selected user with all his playerShips and the user-related preferences
    /// </summary>
    public override bool LogUser(string _userName, string _password, ref string _message, ref string[] _userInfo)
    {
        bool isRequestSuccessful = false;

        try
        {
            OpenDB();

            string query = string.Empty;

            // Column order defines _userInfo: userID first, then the five preference columns, then
            // every column of user_statstracking.
            query = "SELECT `users`.`userID`, " +
						"`user_preferences`.`mouseSensitivityX`, " +
						" `user_preferences`.`mouseSensitivityY`, " +
						" `user_preferences`.`invertMouse`, " +
						"`user_preferences`.`mouseStick`, " +
						"`user_preferences`.`controllerType` ," +
						" `user_statstracking`.*" +
                    "FROM " +
                        " `users` " +
                    "JOIN " +
                        " `user_preferences` ON " +
                        " `user_preferences`.`FK_userID` =" +
                        " `users`.`userID`" +
                    "JOIN " +
                        " `user_statstracking` ON " +
                        " `user_statstracking`.`FK_userID` =" +
                        " `users`.`userID` " +
                    "WHERE " +
                        " `users`.`userName` = @userName;";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;
            // The user name is bound as a parameter; a null name is searched as an empty string.
            AddParameter("@userName", _userName ?? string.Empty);

            m_reader = m_dbcmd.ExecuteReader();

            // Each row replaces _userInfo with a fresh array of all field values as strings, so if
            // several rows match, the last one wins.
            while (m_reader.Read())
            {
                _userInfo = new string[m_reader.FieldCount];
                for (int i = 0; i < m_reader.FieldCount; i++)
                {
                    _userInfo[i] = m_reader.GetValue(i).ToString();
                }
            }
            
            // Success means only that _userInfo is non-null after the query; when no row matches,
            // a caller that passed null gets false.
            isRequestSuccessful = (_userInfo != null);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        finally
        {
            CloseDB();
        }

        return isRequestSuccessful;
    }

    /// <summary>
    /// The coroutine yields one frame and then runs the whole query synchronously within the
    /// following frame. Whatever string was built, empty or partial after an error, is still handed
    /// to DatabaseManager.AddPartsToDictionary.
    /// </summary>
    public override IEnumerator LoadAllPartStats()
    {
        yield return null;
        string allPartStatsString = string.Empty;

        try
        {
            OpenDB();

            string query = string.Empty;

            // The LEFT JOIN keeps parts the user has not unlocked, with boughtMarks and
            // masteryPoints as NULL; DBNull prints as an empty string. Ordering by part then Mark
            // keeps each part's marks in consecutive rows.
            query = "SELECT `part`.*, `stats`. *, `unlockedparts`.`boughtMarks`, `unlockedparts`.`masteryPoints`" +
                    "FROM `stats` " +
                    "JOIN `part` ON " +
                        "`part`.`shopID` = `stats`.`FK_partID` " +
                    "LEFT JOIN `unlockedparts` ON " +
                        "`unlockedparts`.`FK_partID` = `part`.`shopID` " +
                    "AND `unlockedparts`.`FK_userID` = '" + Global.LocalPlayerSystem.UserDatabaseID + "' " +
                    "ORDER by `stats`.`FK_partID`, `stats`.`Mark`;";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;

            m_reader = m_dbcmd.ExecuteReader();
            while (m_reader.Read())
            {
                // Rows are joined with "|" and fields with ":". For example, rows (3, 1, x) and
                // (3, 2, y) become "3:1:x|3:2:y".
                if (allPartStatsString != string.Empty)
                    allPartStatsString += "|";

                for (int i = 0; i < m_reader.FieldCount; i++)
                {
                    allPartStatsString += m_reader.GetValue(i).ToString();
                    //Next element or next Part
                    allPartStatsString += (i < m_reader.FieldCount - 1) ? ":" : string.Empty;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        finally
        {
            CloseDB();
        }

        // forward database information to the DatabaseManager
        DatabaseManager.AddPartsToDictionary(allPartStatsString);
    }

    /// <summary>
    /// Requests the parts of each PlayerShip of the user
    /// </summary>
    /// <param name="_userID">user's DB ID</param>
    public override IEnumerator RequestShipParts(int _userID)
    {
        // The coroutine yields one frame, then queries and forwards the string to
        // DatabaseManager.RequestPlayerShips, even if it is empty after an error.
        yield return null;
        string playerShipsParts = string.Empty;

        try
        {
            OpenDB();

            string query = string.Empty;

            // Output per ship is "shipID:name:species:" followed by the part pairs, where column 1
            // is the ship ID, column 2 the name and column 3 the species. Column 0 is not emitted.
            query = "SELECT `playerships`.*" +
                    "FROM `playerships` " +
                    "WHERE `playerships`.`FK_userID` = '" + _userID.ToString() + "';" 
                    ;

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;

            m_reader = m_dbcmd.ExecuteReader();
            while (m_reader.Read())
            {
                if (playerShipsParts != string.Empty)
                    playerShipsParts += "|";

                //ship ID
                playerShipsParts += m_reader.GetValue(1) + ":";
                //ship Name
                playerShipsParts += m_reader.GetValue(2) + ":";
                //ship specie
                playerShipsParts += m_reader.GetValue(3) + ":";
                // Columns from index 4 are read in (part ID, mark) pairs. The loop's ++ plus the i
                // += 1 below step by two. With FieldCount 30, the pairs run from (4,5) to (28,29),
                // giving the 13 part slots.
                for (int i = 4; i < m_reader.FieldCount; i++)
                {
                    // resolve null part ID
                    if (m_reader.GetValue(i).ToString() != string.Empty)
                    {
                        playerShipsParts += m_reader.GetValue(i).ToString() + ",";
                    }
                    else
                    {
                        playerShipsParts += "0,";
                    }
                    playerShipsParts += m_reader.GetValue(i + 1).ToString(); // part mark
                    // Pairs are separated by ";" except after the last one. With FieldCount 30,
                    // the last pair starts at i = 28, and 28 < 28 is false, giving
                    // "p1,m1;...;p13,m13".
                    playerShipsParts += (i < m_reader.FieldCount - 2) ? ";" : string.Empty;
                    i += 1;	// switch to the next part
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        finally
        {
            CloseDB();
        }

        // forward database information to the DatabaseManager
        DatabaseManager.RequestPlayerShips(_userID, playerShipsParts);
    }

    /// <summary>
    /// Returns the parts that the user can use : it is used to create the docking bay
    /// </summary>
    /// <param name="_userDBID">user's DB ID</param>
    /// <returns>The string from the docking bay with the following format : char1;bool1:int1;bool2:...: |char2;int3;int4:...::|char3;...:|char4;...: - (char = type of the part; bool = if the part can be used by the user; int = part's ID)</returns>
    public override string RetrievePartsFromDB(int _userDBID)
    {
        // Builds one group per species ID 1 to 4, joined by "|". Each group is a ":"-separated
        // list of "partType;shopID" entries for parts the user has unlocked.
        string allPartsString = string.Empty;

        try
        {
            OpenDB();

            string query = string.Empty;
            bool firstPart = true;

            #region species iteration to get all species's parts
            // LIKE '%i%' matches any speciesCompatibility text containing that digit. Species 1
            // with parts (A,3) and (B,7) and species 2 with none gives "A;3:B;7||...".
            for (int i = 1; i <= 4; i++)
            {
                query = "SELECT `part`.`partType`, `part`.`shopID`" +
                    "FROM `part` " +
                    "JOIN `unlockedparts` ON " +
                        "`unlockedparts`.`FK_partID` = `part`.`shopID` " +
                    "WHERE (`unlockedparts`.`FK_userID` = '" + _userDBID.ToString() + "' " +
                    "AND `speciesCompatibility` LIKE '%" + i.ToString() + "%') " +
                    "ORDER BY `part`.`partType`, `part`.`shopID`;";

                m_dbcmd = m_dbcon.CreateCommand();
                m_dbcmd.CommandText = query;

                m_reader = m_dbcmd.ExecuteReader();

                while (m_reader.Read())
                {
                    if (!firstPart)
                        allPartsString += ":";
                    else
                        firstPart = false;

                    allPartsString += m_reader.GetValue(0) + ";" + m_reader.GetValue(1);
                }

                // firstPart is reset so the next species group does not begin with ":".
                firstPart = true;
                // The "|" is added even for empty groups, so a fully completed run always yields
                // four groups.
                if (i < 4)
                    allPartsString += "|";
            }
            #endregion
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        finally
        {
            CloseDB();
        }

        return allPartsString;
    }


    /// <summary>
    /// Saves user preferences to the database
    /// </summary>
    public override bool ApplyPreferences()
    {
        bool valueReturn = false;

        // These values are read before the try block, so an exception while reading them
        // propagates to the caller instead of being logged here.
        int userID = Global.LocalPlayerSystem.UserDatabaseID;
        float sensX = Global.LocalPlayerSystem.PlayerShipControls.RotSens.x;
        float sensY = Global.LocalPlayerSystem.PlayerShipControls.RotSens.y;
        bool invert = Global.LocalPlayerSystem.InvertedAxis;
        bool mouseStick = Global.LocalPlayerSystem.IsMouseStickMode;
        ControlsInput.ControllerType controllerType = Global.LocalPlayerSystem.Controller;

        string query = string.Empty;

        try
        {
            OpenDB();

            // The two booleans are written through ToInt, and controllerType is stored as its enum
            // name string.
            query = "UPDATE `user_preferences` SET" +
                " `mouseSensitivityX` = '" + sensX.ToString() + "', " +
                " `mouseSensitivityY` = '" + sensY.ToString() + "', " +
                " `invertMouse` = '" + invert.ToInt().ToString() + "', " +
                " `mouseStick` = '" + mouseStick.ToInt().ToString() + "', " +
                " `controllerType` = '" + controllerType.ToString() + "' " +
                "WHERE `FK_userID` = '" + userID.ToString() + "';";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;
            m_dbcmd.ExecuteNonQuery();

            Debug.Log("User prefs have been saved");

            valueReturn = true;
        }
        catch (System.Exception ex)
        {
            // The failing query text is logged together with the message.
            Debug.LogError(ex.Message + "\n" + query);
            valueReturn = false;
        }
        finally
        {
            CloseDB();
        }

        return valueReturn;

    }

    /// <summary>
    /// //updates the EndGameStats
    /// </summary>
    /// <param name="_winState">1 -> Loss, 2 -> draw, else Win</param>
    /// <returns>Success</returns>
    public override bool SendEndGameStats(int _winState)
    {
        bool valueReturn = false;
        // 1 selects nbLoss and 2 selects nbDraw; every other value, including 0 or negatives,
        // counts as a win.
        string dbColumnName = "nbWin";

        if (_winState == 1)
            dbColumnName = "nbLoss";
        else if (_winState == 2)
            dbColumnName = "nbDraw";

        try
        {
            OpenDB();

            string query = string.Empty;

            // The counter is incremented inside SQL, so no read is needed. The column name comes
            // only from the three fixed strings above.
            query = "UPDATE `user_statstracking` SET " +
                "`" + dbColumnName + "` = `" + dbColumnName + "` + 1" +
                " WHERE `FK_userID` = '" + Global.LocalPlayerSystem.UserDatabaseID + "';";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;
            m_dbcmd.ExecuteNonQuery();

            valueReturn = true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        finally
        {
            CloseDB();
        }

        return valueReturn;
    }


    public override string ReceiveXP(int _xpAmount)
    {
        // Throws unconditionally; nothing here catches it, so the caller receives the exception.
        throw new System.Exception("This should not be called with local database all part are unlocked.");
    }

    /// <summary>
    /// Throws unconditionally, like ReceiveXP.
    /// </summary>
    public override string BuyPart(int _partID, int _partMark)
    {
        throw new System.Exception("This should not be called with local database all part are unlocked.");
    }

    #region unused for now

    /// <summary>
    /// Updates the default Part in each PlayerShip
    /// </summary>
    /// <param name="_allPartStats">A string representing the new PlayerShip setup</param>
    /// <returns>Done successfully ?</returns>
    public override bool UpdatePlayerShips(string _allPartStats)
    {
        bool valueReturn = false;

        // Ships are separated by "|", and the loop below starts at index 1, so the first segment
        // is ignored. Each ship is "id:name:species:ids:marks", with ids and marks separated by
        // ";".
        string[] PlayerShips = _allPartStats.Split('|');

        string[] arrayParam = null;
        int shipID = 0;
        string shipName = string.Empty;
        string shipType = string.Empty;
        string partsID = string.Empty;
        string partsMark = string.Empty;

        string[] arrayPartsID = null;
        string[] arrayPartsMark = null;
        string query = string.Empty;
        // Cleared for each ship. Parameter names carry the slot index, so they are unique within
        // one statement.
        Dictionary<string, string> queryParams = new Dictionary<string, string>();

        for (int i = 1; i < PlayerShips.Length; ++i)
        {
            arrayParam = PlayerShips[i].Split(':');

            // Parsing happens outside the try block, so malformed input throws to the caller
            // instead of being logged.
            shipID = int.Parse(arrayParam[0]);
            shipName = arrayParam[1];
            shipType = arrayParam[2];
            partsID = arrayParam[3];
            partsMark = arrayParam[4];

            arrayPartsID = partsID.Split(';');
            arrayPartsMark = partsMark.Split(';');

            //dbupdateString
            queryParams.Clear();
            queryParams["@shipSpecie"] = shipType;
            queryParams["@shipName"] = shipName;
            query = "`shipSpecie`=@shipSpecie, `shipName`=@shipName";

            // For each slot, "-1" leaves both columns untouched, "0" clears the ID to NULL and
            // sets the mark to '1', and any other value binds both. For example, ids "5;0;-1" with
            // marks "2;1;1" set hull to 5/2, clear cockpit, and leave wings unchanged.
            for (int j = 0; j < arrayPartsID.Length; j++)
            {
                if (arrayPartsID[j] != "-1")
                {
                    if (arrayPartsID[j] != "0")
                    {
                        query += ", `" + PARTS_ID_DB_COLUMN[j] + "`=@partID" + j;
                        queryParams["@partID" + j] = arrayPartsID[j];
                        query += ", `" + PARTS_MARK_DB_COLUMN[j] + "`=@partMark" + j;
                        queryParams["@partMark" + j] = arrayPartsMark[j];
                    }
                    else
                    {
                        query += ", `" + PARTS_ID_DB_COLUMN[j] + "`= null";
                        query += ", `" + PARTS_MARK_DB_COLUMN[j] + "`= '1'";
                    }
                }
            }

            // Each ship is updated with its own open/close cycle, so a failure on one ship is
            // logged and the loop continues with the next.
            try
            {
                OpenDB();

                // The collected assignments become the SET clause, limited to the current user's
                // ship with this shipID.
                query = "UPDATE `playerships` SET " +
                    query +
                    " WHERE (`playerships`.`FK_userID` = '" + Global.LocalPlayerSystem.UserDatabaseID.ToString() + "'" +
                    "AND `playerships`.`shipID` = '" + shipID.ToString() + "');"
                    ;
                m_dbcmd = m_dbcon.CreateCommand();
                m_dbcmd.CommandText = query;
                foreach (KeyValuePair<string, string> queryParam in queryParams)
                {
                    AddParameter(queryParam.Key, queryParam.Value);
                }
                m_dbcmd.ExecuteNonQuery();
                // Never reset to false, so the method returns true if any ship update succeeded.
                // It returns false when there is no segment after the first.
                valueReturn = true;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);

            }
            finally
            {

                CloseDB();
            }
        }

        return valueReturn;
    }

    public override string RegisterUser(string _user, string _password, string _confirmPassword, string _lastName, string _firstName, string _email)
    {
        // Throws unconditionally; the local database does not register users.
        throw new System.Exception("This should not be called with local database since only one user is needed.");
    }

    /// <summary>
    /// Adds a brand new PlayerShip
    /// </summary>
    /// <param name="_shipID">The UniqueId of the ship</param>
    /// <param name="_partsID">the parts of that ship</param>
    /// <param name="_partsMark">the part's marks</param>
    /// <param name="_shipName">Name of the PlayerShip</param>
    /// <param name="_shipSpecieID">ID of the ship's species</param>
    /// <returns>Done successfully?</returns>
    public override bool AddPlayerShip(int _shipID, int[] _partsID, int[] _partsMark, string _shipName, int _shipSpecieID)
    {
        // Row values are, in order: user ID, ship ID, bound name, species, then one (part ID,
        // mark) pair per slot.
        bool valueReturn = false;

        // insert
        string values = "('" +
                        Global.LocalPlayerSystem.UserDatabaseID.ToString() + "', '" +
                        _shipID.ToString() + "', @shipName, '" +
                        _shipSpecieID + "'";

        for (int i = 0; i < _partsID.Length; i++)
        {
            // A slot of -1 adds no values, 0 adds NULL with mark '1', and any other ID adds the ID
            // with the mark at the same index of _partsMark.
            if (_partsID[i] != -1)
            {
                if (_partsID[i] != 0)
                {
                    values += ", '" + _partsID[i].ToString() + "', '" + _partsMark[i].ToString() + "'";
                }
                else
                {
                    values += ", null, '1'";
                }
            }
        }

        values += ")";

        // Logged before execution, so the name appears as the placeholder @shipName.
        Debug.Log(values);

        string query = string.Empty;

        // command
        try
        {
            OpenDB();

            query = "INSERT INTO `playerships` VALUES " + values + ";";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;
            // The ship name is bound as a parameter; a null name is stored as an empty string.
            AddParameter("@shipName", _shipName ?? string.Empty);
            m_dbcmd.ExecuteNonQuery();

            valueReturn = true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + query);
        }
        finally
        {
            CloseDB();
        }

        return valueReturn;
    }

    /// <summary>
    /// Deletes only the row matching both the current user and the ship ID. The result reports that
    /// the command ran, not that a row was removed.
    /// </summary>
    public override bool DeletePlayerShip(int _shipID)
    {
        bool valueReturn = false;

        string query = string.Empty;

        try
        {
            OpenDB();

            query = "DELETE FROM `playerships` WHERE `FK_userID` ='" + Global.LocalPlayerSystem.UserDatabaseID.ToString() + "' AND `shipID`= '" + _shipID.ToString() + "';";

            m_dbcmd = m_dbcon.CreateCommand();
            m_dbcmd.CommandText = query;
            m_dbcmd.ExecuteNonQuery();

            valueReturn = true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + query);
        }
        finally
        {
            CloseDB();
        }

        return valueReturn;
    }
    #endregion
}
