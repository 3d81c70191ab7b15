using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Database by PHP var
/// </summary>

public class DatabasePHP : CorsairDBQueries
{
    private string[] DB_NAME = new string[] {
        "/corsair_db_release",
        "/corsair_db_query_prod",
        "/corsair_db_query_dev",
        "/corsair_db_query_db_dev",
        "/corsair_db_query_gen",
    }; 

    private string m_partsIDURL = "/getUnlockedParts_interface.php?";
    private string m_updatePlayerShipsURL = "/updatePlayerShips_interface.php?";
    private string m_addPlayerShipURL = "/addPlayerShip_interface.php?";
    private string m_deletePlayerShipURL = "/deletePlayerShip_interface.php?";
    private string m_partStatsUrl = "/getPartStats.php?";
    private string m_allpartStatsUrl = "/getAllPartStats_interface.php?";
    private string m_loginURL = "/userLogIn_interface.php?";
    private string m_playerShipsURL = "/getPlayerShips_interface.php?";
    private string m_signInURL = "/userSignUp_interface.php?";
    private string m_addXpURL = "/addXp_interface.php?";
    private string m_buyPartURL = "/buyPart_interface.php?";
    private string m_unlockPartsURL = "/unlockPart_interface.php?";
    private string m_updateUserPrefs = "/updateUserPrefs_interface.php?";
    private string m_updateStatTracking = "/updateStatTracking_interface.php?";

    private string m_createNewPartURL = "/corsair_partGeneration_tool/insertPartData_tool.php?";
    private string m_loadPartDataURL = "/corsair_partGeneration_tool/loadPartData_tool.php?";
    private string m_updatePartDataURL = "/corsair_partGeneration_tool/updatePartData_tool.php?";
    private string m_deletePartURL = "/corsair_partgeneration_tool/deletePart_tool.php?";

    /************************************* Properties **************************************************/
    private string BASE_URL
    {
        get
        {
            if (Application.isPlaying)
            {
                if(Global.CurrentDBMode != Global.DataBaseMode.Offline)
                {
                    return "http://" + Global.OnlineDBAccessAddress + ":" + Global.OnlineBDAccessPort;
                }
                else
                {
                    return "http://game-db.example";
                }
            }
            else
            {
                return "http://192.168.1.100:8080";
            }
        }
    }

    private string PartsIDURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_partsIDURL; }
    }

    private string UpdatePlayerShipsURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_updatePlayerShipsURL; }
    }

    private string AddPlayerShipURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_addPlayerShipURL; }
    }

    private string DeletePlayerShipURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_deletePlayerShipURL; }
    }

    private string PartStatsUrl
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_partStatsUrl; }
    }

    private string AllPartStatsURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_allpartStatsUrl; }
    }

    private string LoginURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_loginURL; }
    }

    private string PlayerShipsURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_playerShipsURL; }
    }

    private string SignInURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_signInURL; }
    }

    private string AddXpURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_addXpURL; }
    }

    private string BuyPartURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_buyPartURL; }
    }

    private string UnlockPartsURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_unlockPartsURL; }
    }

    private string UpdateUserPrefsURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_updateUserPrefs; }
    }

    private string UpdateStatTrackingURL
    {
        get { return BASE_URL + DB_NAME[(int)Global.CurrentDBMode] + m_updateStatTracking; }
    }

    private string CreateNewPartURL
    {
        get { return BASE_URL + m_createNewPartURL; }
    }
   
    private string LoadPartDataURL
    {
        get { return BASE_URL + m_loadPartDataURL; }
    }

    private string UpdatePartDataURL
    {
        get { return BASE_URL + m_updatePartDataURL; }
    }

    private string DeletePartURL
    {
        get { return BASE_URL + m_deletePartURL; }
    }
    /*********************************Methods ***********************************************************/

    /// <summary>
    /// Remove all undesired characters from a request.
    /// </summary>
    /// <param name="_phpReturn"></param>
    /// <returns></returns>
    private string RemoveJunkString(string _phpReturn)
    {
        //Delete all strings that are not meant to be sent to Unity player as database for the game              
        int endLoginPos = _phpReturn.IndexOf("<!--");
        if (endLoginPos != -1)
            _phpReturn = _phpReturn.Substring(0, endLoginPos);

        return _phpReturn;
    }

    /// <summary>
    /// Log the player in.
    /// </summary>
    /// <param name="_userName">Name of the user which is logging.</param>
    /// <param name="_password">His password.</param>
    /// <param name="_message">Message returned after his log-in attempt.</param>
    /// <param name="_userInfo">User's information</param>
    /// <returns>A boolean value indicating if it logged successfully or not.</returns>        
    public override bool LogUser(string _userName, string _password, ref string _message, ref string[] _userInfo)
    {
        bool logged = false;

        WWWForm form = new WWWForm();
        form.AddField("userName", _userName);
        form.AddField("password", _password);

        WWW request = new WWW(LoginURL, form);
        while (!request.isDone) ;

        //When the player has logged in successfully.
        if (request.text.Contains("logged:"))
        {
            string dateReceived = RemoveJunkString(request.text);

            _userInfo = request.text.Substring("logged:".Length, dateReceived.Length - "logged:".Length).Split(new Char[] { ';' });

            _message = "You successfully logged in";
            logged = true;
        }
        //Login is invalid.
        else if (request.text.Contains("invalid"))
        {
            _message = "Your password is invalid";
        }
        //Login failed.
        else
        {
            _message = "Can't log in :" + RemoveJunkString(request.text);

            Debug.LogError(_message);
        }


        return logged;
    }

    /// <summary>
    /// Retrieve all parts in the daatabase.
    /// </summary>
    /// <returns></returns>
    public override IEnumerator LoadAllPartStats()
    {
        
        WWWForm form = new WWWForm();
        form.AddField("userID", Global.LocalPlayerSystem.UserDatabaseID);

        WWW request = new WWW(AllPartStatsURL, form);
        yield return request;

        if (String.IsNullOrEmpty(request.text) || request.text.StartsWith("Error"))
        {
            Debug.LogError("There was an error getting the stats: " + request.text);

            throw new Exception("There was an error getting the stats: " + request.text);
        }
        
        DatabaseManager.AddPartsToDictionary(RemoveJunkString(request.text));
    }

    /// <summary>
    /// Asks for player ships.
    /// </summary>
    /// <param name="_userID"></param>
    /// <returns></returns>
    public override IEnumerator RequestShipParts(int _userID)
    {
        Debug.Log("Load " + _userID + "'s ships");

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("userID", _userID);

        WWW request = new WWW(PlayerShipsURL, form);
        yield return request;

        if (!request.text.Contains("Error") && !request.text.Contains("error"))
        {
            //Player has no ships (might never happen).
            if (request.text != string.Empty)
            {
                //Pass the request to the database managaer to process
                DatabaseManager.RequestPlayerShips(_userID, RemoveJunkString(request.text));
            }
        }
        else
        {
            if (request.text == string.Empty)
            {
                Debug.LogError("Error: Could not retrieve player's ships.");

                throw new Exception("Error: Could not retrieve player's ships.");
            }
            else
            {
                Debug.LogError("Error: An error occured while retrieving player's ships. Error : " + request.text);

                throw new Exception("Error: An error occured while retrieving player's ships. Error : " + request.text);
            }
        }
    }

    /// <summary>
    /// Retrieve all parts of the player.
    /// </summary>
    /// <param name="_userDBID">The player's database ID</param>
    /// <returns>A string containing all parts ID and their mark.</returns>
    public override string RetrievePartsFromDB(int _userDBID)
    {
        string partsFromDB = string.Empty;
        
        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("userID", _userDBID);

        WWW request = new WWW(PartsIDURL, form);
        while (!request.isDone) ;

        if (!request.text.Contains("Error") && !request.text.Contains("error"))
        {
            partsFromDB = RemoveJunkString(request.text);
        }
        else
        {
            Debug.LogError("There was an error getting the parts: " + request.text);
        }

        return partsFromDB;
    }

    /// <summary>
    /// Load once a part's data.
    /// </summary>
    /// <param name="_shopID"></param>
    /// <param name="_db"></param>
    /// <returns></returns>
    public override string LoadPartData(int _shopID, string _db)
    {
        string data = string.Empty;

        WWWForm form = new WWWForm();
        form.AddField("partID", _shopID);
        form.AddField("db", _db);
        WWW request = new WWW(LoadPartDataURL, form);

        while (!request.isDone) ;

        if (!request.text.Contains("Error") && !request.text.Contains("error"))
        {
            data = RemoveJunkString(request.text);
        }
        else
        {
            Debug.LogError("There was an error getting the part " + _shopID + "'s data.\n" + request.text);
        }

        return data;
    }

    

    /// <summary>
    /// Apply all preferences.
    /// </summary>
    /// <returns>True if the it successfully processed the data, false otherwise.</returns>
    public override bool ApplyPreferences()
    {
        int userID = Global.LocalPlayerSystem.UserDatabaseID;
        float sens_x = Global.LocalPlayerSystem.PlayerShipControls.RotSens.x;
        float sens_y = Global.LocalPlayerSystem.PlayerShipControls.RotSens.y;
        bool invertAxis = Global.LocalPlayerSystem.InvertedAxis;
        bool mouseStick = Global.LocalPlayerSystem.IsMouseStickMode;
        ControlsInput.ControllerType controller = Global.LocalPlayerSystem.Controller;

        string fullString = Global.Md5Sum(userID.ToString() + sens_x.ToString() + Global.SecretKey);

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("userID", userID.ToString());
        form.AddField("mouseSensX", sens_x.ToString());
        form.AddField("mouseSensY", sens_y.ToString());
        form.AddField("invertMouse", (invertAxis) ? "1" : "0");
        form.AddField("mouseStick", (mouseStick) ? "1" : "0");
        form.AddField("controllerType", controller.ToString());
        form.AddField("hash", fullString);

        WWW request = new WWW(UpdateUserPrefsURL, form);
        while (!request.isDone) ;

        if (request.text.Contains("done"))
        {
            Debug.Log("User prefs have been saved");
            return true;
        }
        else
        {
            Debug.LogError("An error occured while updating user preferences : " + request.text);
            return false;
        }
    }

    /// <summary>
    /// Send the player stats at the end of the game.
    /// </summary>
    /// <param name="_winState">The win state of the player (0 if lost, 1 if won, 2 if disconnected).</param>
    /// <returns></returns>
    public override bool SendEndGameStats(int _winState)
    {
        Debug.Log("Player Stats Track Sending");
        string concatHash = Global.Md5Sum(Global.LocalPlayerSystem.UserDatabaseID + _winState.ToString() + Global.SecretKey);

        WWWForm form = new WWWForm();
        form.AddField("userID", Global.LocalPlayerSystem.UserDatabaseID.ToString());
        form.AddField("winState", _winState.ToString());
        form.AddField("hash", concatHash);

        WWW request = new WWW(UpdateStatTrackingURL, form);
        while (!request.isDone) ;

        if (request.text.Contains("done"))
        {
            Debug.Log("Stat sent successfully");
            return true;
        }
        else
        {
            Debug.LogError(request.text);
            return false;
        }
    }

    /// <summary>
    /// Send a request to the database for the user to receive XP.
    /// </summary>
    /// <param name="_xpAmount">The amount of XP to add to the final value</param>
    /// <returns>A string containing the new amount of mastery for the user</returns>
    public override string ReceiveXP(int _xpAmount)
    {
        Debug.Log("Player received " + _xpAmount + " Mastery points");
        string concatHash = Global.Md5Sum(Global.LocalPlayerSystem.UserDatabaseID + _xpAmount.ToString() + Global.SecretKey);

        WWWForm form = new WWWForm();
        form.AddField("userID", Global.LocalPlayerSystem.UserDatabaseID);
        form.AddField("xpAmount", _xpAmount);
        form.AddField("hash", concatHash);

        WWW request = new WWW(AddXpURL, form);
        while (!request.isDone) ;

        if (request.text.Substring(0, "done:".Length) == "done:")
        {
            return RemoveJunkString(request.text);
        }

        Debug.LogError("An error occured while receiving xp : " + request.text);
        throw new Exception("An error occured while receiving xp : " + request.text);
    }

    /// <summary>
    /// Send a request to the database for the user to purchase a part.
    /// </summary>
    /// <param name="_partID">The part's ID</param>
    /// <param name="_partMark">The part mark</param>
    /// <returns>The price at which the player bought the part</returns>
    public override string BuyPart(int _partID, int _partMark)
    {
        int userID = Global.LocalPlayerSystem.UserDatabaseID;
        string concatHash = Global.Md5Sum(userID.ToString() + _partID + Global.SecretKey);

        WWWForm form = new WWWForm();
        form.AddField("userID", userID);
        form.AddField("partID", _partID);
        form.AddField("partMark", _partMark);
        form.AddField("hash", concatHash);

        WWW request = new WWW(BuyPartURL, form);
        while (!request.isDone) ;

        if (request.text.Contains("done:"))
        {
            return RemoveJunkString(request.text);
        }

        Debug.LogError("An error occured while buying part : " + _partID + " : " + request.text);
        throw new Exception("An error occured while buying part : " + _partID + " : " + request.text);
    }

    /// <summary>
    /// Function called when player wants to updates its ship(s)
    /// </summary>
    /// <param name="_allPlayerShips">All parts for all ships</param>
    /// <returns></returns>
    public override bool UpdatePlayerShips(string _allPlayerShips)
    {
        bool success = false;
        string concatHash = Global.Md5Sum(Global.LocalPlayerSystem.UserDatabaseID.ToString() + _allPlayerShips.Substring(0, 5) + Global.SecretKey);

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("allPlayerShips", _allPlayerShips);
        form.AddField("hash", concatHash);

        WWW request = new WWW(UpdatePlayerShipsURL, form);
        while (!request.isDone) ;

        if (request.text != "done")
        {
            Debug.LogError(request.text);
        }
        else
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Function called when player wants to create an account + validation checkings
    /// </summary>
    /// <param name="_user">The username</param>
    /// <param name="_password">The password</param>
    /// <param name="_confirmPassword">Confirmation of the password</param>
    /// <param name="_lastName">Last name of the user</param>
    /// <param name="_firstName">First name of the user</param>
    /// <param name="_email">Valid email of the user</param>
    /// <returns>A string message containing the result</returns>
    public override string RegisterUser(string _user, string _password, string _confirmPassword,
       string _lastName, string _firstName, string _email)
    {
        string concatHash = Global.Md5Sum(_user + _email + Global.SecretKey).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("userName", _user);
        form.AddField("password", _password);
        form.AddField("lastName", _lastName);
        form.AddField("firstName", _firstName);
        form.AddField("email", _email);
        form.AddField("hash", concatHash);

        WWW request = new WWW(SignInURL, form);
        while (!request.isDone) ;
        if (request.text == "done")
        {
            return "You successfully signed in";
        }
        else
        {
            Debug.LogError(request.text);
            return "There was an error while registering the user: " + request.text;
        }
    }

    /// <summary>
    /// Creates a new part in the specified database.
    /// </summary>
    /// <param name="_partInfo">All part information (a string)</param>
    /// <param name="_unlockedMark">A string containing the the part's marks to unlock for new</param>
    /// <param name="_db">The selected database</param>
    /// <returns>True if the part has been created, false otherwise.</returns>
    public override bool CreateNewPart(string _partInfo, string _unlockedMark, string _db)
    {
        Debug.Log("Sending new part info...");

        string concatHash = Global.Md5Sum(_partInfo.Substring(5, 20) + Global.SecretKey).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("partInfo", _partInfo);
        form.AddField("unlockedMarks", _unlockedMark);
        form.AddField("db", _db);
        form.AddField("hash", concatHash);

        WWW request = new WWW(CreateNewPartURL, form);
        while (!request.isDone) ;
        if (request.text.Contains("done"))
        {
            return true;
        }
        else
        {
            Debug.LogError(request.text);
            return false;
        }
    }

    /// <summary>
    /// Saves a part after modifications if necessary.
    /// </summary>
    /// <param name="_partInfo">A string containing all information about the part.</param>
    /// <param name="_markYinExist">A string containing the unlock mark of the yin part.</param>
    /// <param name="_markYanExist">A string containing the unlock mark of the yang part.</param>
    /// <param name="_db">The database selected for the part.</param>
    /// <returns></returns>
    public override bool SavePartModifications(string _partInfo, string _markYinExist, string _markYanExist, string _db)
    {
        Debug.Log("Sending modifications...");

        string concatHash = Global.Md5Sum(_partInfo.Substring(5, 20) + Global.SecretKey).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("partInfo", _partInfo);
        form.AddField("markYinExist", _markYinExist);
        form.AddField("markYanExist", _markYanExist);
        form.AddField("db", _db);
        form.AddField("hash", concatHash);

        WWW request = new WWW(UpdatePartDataURL, form);
        while (!request.isDone) ;
        if (request.text == "done")
        {
            return true;
        }
        else
        {
            Debug.LogError(request.text);
            return false;
        }
    }

    /// <summary>
    /// Function called by the StarshipFactory at the end the game.
    /// </summary>
    /// <param name="_shipID">Player's ship database ID</param>
    /// <param name="_partsID">Ship parts database IDs array</param>
    /// <param name="_partsMark">Ship parts unlock marks array</param>
    /// <param name="_shipName">Ship name</param>
    /// <param name="_shipSpecieID">Ship specie database ID</param>
    /// <returns></returns>
    public override bool AddPlayerShip(int _shipID, int[] _partsID, int[] _partsMark, string _shipName, int _shipSpecieID)
    {
        bool success = false;
        string concatHash = Global.Md5Sum(Global.LocalPlayerSystem.UserDatabaseID.ToString() + _shipID.ToString() + Global.SecretKey);

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("userID", Global.LocalPlayerSystem.UserDatabaseID.ToString());
        form.AddField("shipID", _shipID.ToString());
        form.AddField("shipSpecie", _shipSpecieID);
        form.AddField("shipName", _shipName);

        string listParts = string.Empty;
        string listPartsMarks = string.Empty;

        //If there are parts
        if (_partsID.Length > 0)
        {
            listParts = _partsID[0].ToString();
            listPartsMarks = _partsMark[0].ToString();
        }
        
        //Add them all.
        for (int i = 1; i < _partsID.Length; ++i)
        {
            listParts += ";" + _partsID[i];
            listPartsMarks += ";" + _partsMark[i];
        }

        form.AddField("shipPartsID", listParts);
        form.AddField("shipPartsMark", listPartsMarks);
        form.AddField("hash", concatHash);

        WWW request = new WWW(AddPlayerShipURL, form);
        while (!request.isDone) ;

        if (request.text != "done")
        {
            Debug.LogError(request.text);
        }
        else
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Function called when player wants to delete one of his ship
    /// </summary>
    /// <param name="_shipID">Database ID of the ship</param>
    /// <returns></returns>
    public override bool DeletePlayerShip(int _shipID)
    {
        bool success = false;
        string concatHash = Global.Md5Sum(Global.LocalPlayerSystem.UserDatabaseID.ToString() + _shipID.ToString() + Global.SecretKey);

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("userID", Global.LocalPlayerSystem.UserDatabaseID.ToString());
        form.AddField("shipID", _shipID.ToString());
        form.AddField("hash", concatHash);

        WWW request = new WWW(DeletePlayerShipURL, form);
        while (!request.isDone) ;

        if (request.text != "done")
        {
            Debug.LogError(request.text);
        }
        else
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Deletes a part.
    /// </summary>
    /// <param name="_partID">The part's ID</param>
    /// <param name="_db">The selected database</param>
    /// <returns>True if the part has been deleted, false otherwise.</returns>
    public override bool DeletePart(int _partID, string _db)
    {
        bool success = false;
        string concatHash = Global.Md5Sum(_partID.ToString() + Global.SecretKey);

        //Post the URL to the site and create a download object to get the result.
        WWWForm form = new WWWForm();
        form.AddField("partID", _partID.ToString());
        form.AddField("db", _db);
        form.AddField("hash", concatHash);

        WWW request = new WWW(DeletePartURL, form);
        while (!request.isDone) ;
        if (request.text != "done")
        {
            Debug.LogError(request.text);
        }
        else
        {
            success = true;
        }

        return success;
    }
}
