/*
 * Runs the login screen as a per-frame state machine in Update. StartLogin validates the user name
 * and sets m_startTimer. After the m_startLogin delay, a coroutine calls Global.ConnectToServers.
 * Update then waits for both Photon and the server manager, giving up after m_abortTimeout
 * seconds. Once both are connected, LogUser checks the credentials through DatabaseManager. On
 * success it requests part stats and player ships, then switches to TargetScreen when StatsManager
 * reports both loaded; on failure it disconnects, and ResetLoading returns every flag to idle. The
 * tutorial forces offline mode and reuses this path, and the RememberMe preference lines are read
 * at Start and rewritten after a successful login.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using System;

public class LoginMenu : MonoBehaviour
{
    /// <summary>
    /// Accepts 3 to 16 characters of ASCII letters, digits, underscore or hyphen. For example, "ab"
    /// and "bad name" fail, while "pilot_01" passes.
    /// </summary>
    private const string USERNAME_PATTERN = "^[A-Za-z0-9_-]{3,16}$";

    public int SHOW_MESSAGE_TIME = 8;
    protected float m_backFromTuto = 1;
    
    private GameObject m_loadingScreen;
    
    public Transform TargetScreen;
    public Transform OwnerScreen;

    protected GUIText3DContainer m_userNameField;
    protected GUIText3DContainer m_passwordField;
    protected UICheckbox m_rememberMe;

    protected string m_message;
    protected float m_showMessageTimer = 0.0f;
    protected PlayerSystem m_player;
    protected bool m_startTimer = false;
    protected float m_startLogin = 0.0f;
    private bool m_exit = false;
    
    private float m_tutorialTimer = 1;
    protected float m_abortTimer = 0.0f;
    /// <summary>
    /// Seconds Update waits for both connections, counted by adding each frame's deltaTime to
    /// m_abortTimer.
    /// </summary>
    private float m_abortTimeout = 20.0f;

    /// <summary>
    /// Controller type picked for the tutorial by the Select...Control methods. It is applied as
    /// both controller and profile index once the tutorial login has finished loading.
    /// </summary>
    private ControlsInput.ControllerType m_tutoControls;

    private bool m_loginStarted = false;
    private bool m_logEnded = false;
    private bool m_loggedSuccessful = false;
    private bool m_waitingForLoadingStats = false;

    private bool m_photonConnected = false;
    private bool m_serverManagerConnected = false;

    protected bool m_menuWasActive = false;

    void Start()
    {
        m_player = Global.LocalPlayerSystem;
        m_userNameField = transform.Find("LoginElements/3UserName/Textfield").GetComponent<GUIText3DContainer>();
        m_passwordField = transform.Find("LoginElements/4Password/Textfield").GetComponent<GUIText3DContainer>();
        m_rememberMe = transform.Find("LoginElements/5RememberMe").GetComponent<UICheckbox>();

        InitializeRememberMe();
    }

    private void InitializeRememberMe()
    {
        bool rememberMeChecked = false;
        
        try
        {
            string line;
            
            using (StreamReader stream = new StreamReader(Global.GamePrefsPath))
            {
                // parse prefs for username
                line = stream.ReadLine(); // 1st line contains RememberMe Checkbox
                
                // The preferences file must start with the RememberMe line. The user name and
                // password lines after it are read only when RememberMe is true, and an
                // IOException is only logged.
                if (line.Contains("RememberMe"))
                {
                    rememberMeChecked = bool.Parse( Global.ExtractPreferenceValue(line) );
                    m_rememberMe.isChecked = rememberMeChecked;
                    
                    if (rememberMeChecked)
                    {
                        m_userNameField.SetValue( Global.ExtractPreferenceValue( stream.ReadLine() ), false );
                        m_passwordField.SetValue( Global.ExtractPreferenceValue( stream.ReadLine() ), true );      
                    }
                }
            }
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
        }
    }

    private void Update()
    {
        // When the tutorial is requested, the overlay is shown and a one-second countdown runs
        // before LaunchTutorial. The launch is skipped while a login is already under way.
        if(OwnerScreen.gameObject.activeInHierarchy && Global.InitTutorialMode)
        {
            //Show loading because the tutorial takes time to get initialized (and ugly)
            if(!Global.Loading.gameObject.activeInHierarchy)
                Global.Loading.Show("Starting Tutorial");

            if(m_tutorialTimer > 0)
            {
                m_tutorialTimer -= Time.deltaTime;
            }
            else
            {
                if(!m_startTimer)
                    LaunchTutorial();
            }
        }


        // When tutorial mode is set and the login screen is visible with no login running, the
        // message box is shown. Because m_exit is checked first, the application quits on a later
        // frame, once the player has closed that box.
        if(OwnerScreen.gameObject.activeInHierarchy && Global.TutorialMode && !m_startTimer)
        {
            if(!Global.MessageBox.gameObject.activeInHierarchy && m_exit)
            {
                Global.TutorialMode = false;
                Application.Quit();
            }

            if(!Global.MessageBox.gameObject.activeInHierarchy)
            {
                Global.MessageBox.Show("Due to a bug, it is impossible to connect to a match after going into the Tutorial.\nThe game will now close. Please launch the game again.");
                m_exit = true;
            }
        }

        if(m_startTimer)
        {
            if(m_startLogin > 0)
            {
                m_startLogin -= Time.deltaTime;
            }
            else
            {
                // StartLoginCoroutine waits a frame before setting m_loginStarted, so it can be
                // started on more than one frame. Its own check keeps ConnectToServers to a single
                // call.
                if(!m_loginStarted)
                {
                    StartCoroutine(StartLoginCoroutine());
                }
                else
                {
                    if(m_logEnded)
                    {
                        //Stop the abort I-Net coroutine
                        if(!m_waitingForLoadingStats)
                            StopAllCoroutines();


                        if(m_loggedSuccessful)
                        {
                            if(!m_waitingForLoadingStats)
                            {
                                Debug.Log("Load everything " + Time.time);
                                m_waitingForLoadingStats = true;

                                Global.Loading.Text = "Loading Stats...";

                                int userDatabaseID = Global.LocalPlayerSystem.UserDatabaseID;

                                // Part stats are requested only if StatsLoadedOnLogin is still
                                // false, while the ships are always requested. The else branch
                                // below then polls both StatsManager flags each frame.
                                if(!StatsManager.StatsLoadedOnLogin)
                                    StartCoroutine( DatabaseManager.RequestAllPartStats(userDatabaseID) );

                                StartCoroutine( DatabaseManager.RequestPlayerShipsCoroutine(userDatabaseID) );
                            }
                            else
                            {
                                if(StatsManager.PlayerShipsLoaded && StatsManager.StatsLoadedOnLogin)
                                {
                                    if(Global.TutorialMode)
                                    {
                                        Global.LocalPlayerSystem.Controller = m_tutoControls;
                                        ControlsInput.CurrentProfileIndex = (int) m_tutoControls;
                                    }

                                    Debug.Log("finished everything " + Time.time);
                                    SwitchScreen();
                                    ResetLoading();
                                }
                            }
                        }
                        else
                        {
                            DisconnectServers();
                            ResetLoading();
                        }
                    }
                    else
                    {
                        if(!m_photonConnected && PhotonNetwork.connected)
                        {
                            m_photonConnected = true;
                            Debug.Log ("Connected to Photon");
                        }

                        if(!m_serverManagerConnected && Global.ConnectMaster.IsServerManagerConnected)
                        {
                            m_serverManagerConnected = true;
                        }


                        // LogUserCoroutine runs LogUser a frame later and then sets m_logEnded,
                        // which moves later frames into the result branch above.
                        if(m_photonConnected && m_serverManagerConnected)
                        {
                            StartCoroutine(LogUserCoroutine());
                        }
                        else
                        {
                            m_abortTimer += Time.deltaTime;

                            // Example: at 60 fps each waiting frame adds about 0.0167 s, so after
                            // roughly 1200 frames the attempt is abandoned, both connections are
                            // dropped and an error box is shown.
                            if(m_abortTimer > m_abortTimeout)
                            {
                                StopAllCoroutines();
                                DisconnectServers();
                                ResetLoading();

                                Global.MessageBox.Show("Could not reach the Servers");
                            }
                        }

                    }
                }
            }
        } 
        else if (m_passwordField.transform.parent.gameObject.activeInHierarchy && !DatabaseManager.IsOnline)
        {
            // Outside a login attempt, the password row is hidden while the database is offline
            // and shown while it is online, since offline logins use a fixed password.
            m_passwordField.transform.parent.gameObject.SetActive(false);
        } 
        else if (!m_passwordField.transform.parent.gameObject.activeInHierarchy && DatabaseManager.IsOnline) {
            m_passwordField.transform.parent.gameObject.SetActive(true);
        }
    }

    public void DisconnectServers()
    {
        // Only connections that Update recorded as established are closed, so after a partial
        // connection only that side is disconnected.
        if(m_photonConnected)
        {
            PhotonNetwork.Disconnect();
        }

        if(m_serverManagerConnected)
        {
            Network.Disconnect((int)ConnectPhotonMaster.DisconnectionInfo.MATCH_NOT_STARTED_YET);
        }
    }

    public void ResetLoading()
    {
        m_userNameField.Display = true;
        m_passwordField.Display = true;
        m_waitingForLoadingStats = false;
        m_photonConnected = false;
        m_serverManagerConnected = false;

        Global.Loading.Hide();
        // Later attempts wait 0.1 s before connecting, while the first attempt (m_startLogin
        // starts at 0) begins connecting in the same frame.
        m_startLogin = 0.1f;
        m_startTimer = false;

        m_loginStarted = false;
        m_logEnded = false;
        m_loggedSuccessful = false;
        m_abortTimer = 0.0f;
    }

    public void StartLogin()
    {
        if(ValidUserNameFormat())
        {
            // The text fields stay hidden during the attempt, and ResetLoading shows them again.
            m_userNameField.Display = false;
            m_passwordField.Display = false;
            
            m_startTimer = true;
            Global.Loading.Show("Connecting to servers...");
        }
        else
        {
            Global.MessageBox.Show("UserName Length must be between 3 and 16 characters.\nOnly lettets, numbers and \'_\' are allowed");
        }
    }

    private IEnumerator StartLoginCoroutine()
    {
        yield return null;

        if(!m_loginStarted)
        {
            m_loginStarted = true;
            Global.ConnectToServers();
        }
    }



    private IEnumerator LogUserCoroutine()
    {
        yield return null;
        m_loggedSuccessful = LogUser();
        m_logEnded = true;
    }
    
    private bool LogUser()
    {
        // Online logins use the typed name and password. Offline logins use a fixed local or
        // tutorial database account, while the typed name still becomes the player name.
        string userName = m_userNameField.GetValue();
        string databaseLogUserName = string.Empty;
        string databaseLogPassword = string.Empty;;

        if(DatabaseManager.IsOnline)
        {
            databaseLogUserName = userName;
            databaseLogPassword = m_passwordField.GetValue();
        }
        else if(!Global.TutorialMode)
        {
            databaseLogUserName = "LocalPlayer";
            databaseLogPassword = "player";
        }
        else
        {
            databaseLogUserName = "Tutorial";
            databaseLogPassword = "player";
        }

        // Offline, the fixed password always passes this check, so only an empty typed name fails.
        // Online, both the name and the password must be non-empty.
        if (userName.Length > 0 && (databaseLogPassword.Length > 0 || !DatabaseManager.IsOnline))
        {
            m_showMessageTimer = 0;
            
            // DatabaseManager.LogUser receives m_message by reference and may fill it. If it stays
            // empty, the generic message below is used.
            if (DatabaseManager.LogUser(databaseLogUserName, databaseLogPassword, ref m_message))
            {
                m_player.PlayerName = userName;
                
                // sets the PlayerName in PhotonNetwork.networkClient; doesn't change playerNameInPrefs of NetworkingPeer or PhotonNetwork.player.name (use: PhotonNetwork.playerName = ...)
                PhotonNetwork.player.name = m_player.PlayerName;// sets the name of the player
                
                // Clearing FirstLoading lets MenuOnLoadLevel open the server browser instead of
                // the login screen when the menus scene loads again.
                m_player.FirstLoading = false;
                
                UpdateRememberMe();

                return true;
            }
        }
        else
        {
            if (userName == string.Empty)
                m_message = "User Name cannot be empty";
            else if (databaseLogPassword == string.Empty)
                m_message = "Password cannot be empty";
        }

        m_showMessageTimer = (float)SHOW_MESSAGE_TIME;

        if (string.IsNullOrEmpty(m_message))
            m_message = "Could not retrieve user from the database";

        Global.MessageBox.Show(m_message);
        m_showMessageTimer = (float)SHOW_MESSAGE_TIME;
        
        return false;
    }
    
    private void UpdateRememberMe()
    {
        // Remove password from preferences if RememberMe is False
        if (!m_rememberMe.isChecked)
        {
            // Because the fields are reset before the preferences are rewritten, the saved
            // UserName and Password lines hold whatever the reset fields return.
            if(m_userNameField)
                m_userNameField.ResetField();

            if(m_passwordField)
                m_passwordField.ResetField();
        }
        
        try
        {
            // Update Game preferences
            string[] prefsLines = File.ReadAllLines(Global.GamePrefsPath);

            // Rewrite each line with new bool
            using (StreamWriter sw = new StreamWriter(Global.GamePrefsPath))
            {
                // The lines were read in full before the StreamWriter reopened and truncated the
                // file. RememberMe, UserName and Password lines are replaced, tested in that
                // order, and every other line is written back unchanged.
                for (int i = 0; i < prefsLines.Length; i++)
                {
                    if (prefsLines[i].Contains("RememberMe"))
                        prefsLines[i] = "RememberMe \"" + m_rememberMe.isChecked.ToString() + "\""; 
                    else if (prefsLines[i].Contains ("UserName"))
                        prefsLines[i] = "UserName \"" + m_userNameField.GetValue() + "\"";
                    else if (prefsLines[i].Contains ("Password"))
                        prefsLines[i] = "Password \"" + m_passwordField.GetValue() + "\"";
                    
                    sw.WriteLine (prefsLines[i]);
                }
            }
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
        }
    }
        
    private void LaunchTutorial()
    {
        // Resetting the countdown and switching Photon and the database to offline before
        // StartLogin sends the tutorial through the offline login branch.
        m_tutorialTimer = 1;
        Global.InitTutorialMode = false;
        Global.TutorialMode = true;
        Global.ConnectMaster.CurrentPhotonType = ConnectPhotonMaster.PhotonType.PhotonOffline;
        DatabaseManager.IsOnline = false;

        StartLogin();
    }

    private bool ValidUserNameFormat()
    {
        string userName = m_userNameField.GetValue();
        return Regex.Match(userName, USERNAME_PATTERN).Success;
    }

    private void OnGUI()
    {
        if (m_showMessageTimer > 0)
        {
            // The label sits near a quarter of the screen size, for example at (430, 170) on a
            // 1920x1080 screen. The timer is counted down on each OnGUI call.
            GUI.Label(new Rect(Screen.width / 4 - 50, Screen.height / 4 - 100, 600, 40), m_message);
            m_showMessageTimer -= Time.deltaTime;
        }
        else if (m_showMessageTimer <= 0 && m_message != string.Empty)
        {
            m_message = "";
        }
    }
    
    private void SwitchScreen()
    {
        if (TargetScreen)
        {
            MenuScreen newScreen = TargetScreen.GetComponent<MenuScreen>();
            // Without a MenuScreen component the target is toggled directly; otherwise its
            // Activate or Deactivate is used. In both cases the owner screen is hidden afterwards.
            if (newScreen == null)
                TargetScreen.gameObject.SetActive(!TargetScreen.gameObject.activeInHierarchy);
            else
            {
                if (TargetScreen.gameObject.activeInHierarchy)
                    newScreen.Deactivate();
                else
                    newScreen.Activate();
            }
                
            if (OwnerScreen)
                OwnerScreen.gameObject.SetActive(false);
        }
    }


    public void SelectMouseControl()
    {
        m_tutoControls = ControlsInput.ControllerType.MOUSE;
    }

    public void SelectGamepadControl()
    {
        m_tutoControls = ControlsInput.ControllerType.GAMEPAD;
    }

    public void SelectJoystickControl()
    {
        m_tutoControls = ControlsInput.ControllerType.JOYSTICK;
    }

    public void SelectJoystickZControl()
    {
        m_tutoControls = ControlsInput.ControllerType.JOYSTICK_Z;
    }
}
