/*
 * Holds the network and database settings used at startup in a string array indexed by an enum,
 * and mirrors them into UI controls and global settings. Awake finds the controls, then Start
 * loads the defaults, pushes them to the globals through SaveConfig and hides the panel. UI
 * callbacks write edits back into the array once LoadConfig has run, and SaveConfig copies the
 * array and dropdown indices into Global, ConnectMaster and DatabaseManager. ToggleDisplay flips a
 * target state, and Update slides the panel between closed and open by moving a timer toward its
 * end.
 */
using UnityEngine;

public class NetworkDebuggingPanel : MonoBehaviour {
  /// <summary>
  /// Each member is a slot index into m_debuggingInfo, and Count sizes that array, so new settings
  /// must be declared before Count.
  /// </summary>
  private enum DebuggingInfo {
    PhotonType,
    PhotonNetworkAddress,
    RoomManagerAddress,
    DatabaseType,
    DatabaseAddress,
    DatabasePort,
    Database,
    Count
  }

  /// <summary>
  /// Target state of the slide: true moves the panel toward open, false toward closed.
  /// </summary>
  private bool m_display;
  private float m_openPosY;

  private string[] m_debuggingInfo = new string[(int)DebuggingInfo.Count];
  /// <summary>
  /// Starts true so the first Update places the panel. It is cleared once the timer reaches its end
  /// and set again by ToggleDisplay.
  /// </summary>
  private bool m_updatePos = true;

  private Vector3 m_currentPos;
  public float DisplayTime = 0.5f;
  /// <summary>
  /// Runs from 0 (closed) to DisplayTime (open), and its ratio to DisplayTime sets the panel's
  /// height.
  /// </summary>
  private float m_displayTimer;

  // Store UIControls in Variables
  private UIPopupList m_ddPhotonType;

  private GUIText3DContainer m_photonNetworkAddressField;
  private GUIText3DContainer m_roomManagerAddressField;

  private UIPopupList m_ddDatabaseType;
  private UIPopupList m_ddDatabase;
  private GUIText3DContainer m_databaseAddressField;
  private GUIText3DContainer m_databasePortField;

  private Transform m_setPhotonAddressIpButton;

  private bool m_isOnlineDB = true;

  private void Awake() {
    RetrieveElements();
  }
  private void Start() {
    // Open height is the Background child's local y scale, so the panel moves between local y 0
    // and this value.
    this.m_openPosY = transform.Find("Background").transform.localScale.y;
    this.m_currentPos = this.transform.localPosition;
    LoadConfig();
    // Copies the defaults just loaded into the globals before the panel is hidden. Deactivating
    // stops Update until ToggleDisplay turns the object back on.
    SaveConfig(false);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Most change callbacks ignore input until LoadConfig has finished, so the defaults are in place
  /// before edits are recorded.
  /// </summary>
  private bool m_initialized = false;
  /// <summary>
  /// Retrieve elements
  /// </summary>
  private void RetrieveElements() {
    // These paths must match the prefab hierarchy. If Find returns null, the GetComponent call
    // throws.
    this.m_ddPhotonType = transform.Find("Options/Photon/ddPhotonType").GetComponent<UIPopupList>();
    this.m_photonNetworkAddressField = transform.Find("Options/Photon/txtPhotonAddress/Textfield").GetComponent<GUIText3DContainer>();
    this.m_roomManagerAddressField = transform.Find("Options/ServerManager/txtServerManagerAddress/Textfield").GetComponent<GUIText3DContainer>();
    this.m_ddDatabaseType = transform.Find("Options/Database/ddDatabaseType").GetComponent<UIPopupList>();
    this.m_ddDatabase = transform.Find("Options/Database/ddDatabase").GetComponent<UIPopupList>();
    this.m_databaseAddressField = transform.Find("Options/Database/txtDatabaseAddress/Textfield").GetComponent<GUIText3DContainer>();
    this.m_databasePortField = transform.Find("Options/Database/txtDatabasePort/Textfield").GetComponent<GUIText3DContainer>();
    this.m_setPhotonAddressIpButton = transform.Find("Options/Photon/SetCurrentIPButton");
  }

  private void LoadConfig() {
    // Load default variables to display in UIControls
    m_debuggingInfo[(int)DebuggingInfo.PhotonType] = "Cloud";
    m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress] = "127.0.0.1";
    m_debuggingInfo[(int)DebuggingInfo.RoomManagerAddress] = "127.0.0.1";
    m_debuggingInfo[(int)DebuggingInfo.DatabaseType] = "Local";
    m_debuggingInfo[(int)DebuggingInfo.Database] = "PROD";
    m_debuggingInfo[(int)DebuggingInfo.DatabaseAddress] = "127.0.0.1";
    m_debuggingInfo[(int)DebuggingInfo.DatabasePort] = "65535";

    Global.ConnectMaster.PhotonMasterServerAdress = m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress];

    m_ddPhotonType.SetSelection(m_debuggingInfo[(int)DebuggingInfo.PhotonType]);
    // The dropdown index is cast straight to the enum, so the list's entry order must match
    // PhotonType's order.
    Global.ConnectMaster.CurrentPhotonType = (ConnectPhotonMaster.PhotonType)m_ddPhotonType.GetSelectedIndex();
    // The address field and the set-current-IP button only apply to a "Network" Photon type, so
    // they are hidden for Cloud or Offline.
    m_photonNetworkAddressField.transform.parent.gameObject.SetActive(m_debuggingInfo[(int)DebuggingInfo.PhotonType] == "Network");
    m_setPhotonAddressIpButton.gameObject.SetActive(m_debuggingInfo[(int)DebuggingInfo.PhotonType] == "Network");
    m_photonNetworkAddressField.SetValue(m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress]);
    Global.ConnectMaster.PhotonMasterServerAdress = m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress];
    m_roomManagerAddressField.SetValue(m_debuggingInfo[(int)DebuggingInfo.RoomManagerAddress]);
    Global.ConnectMaster.RoomManagerAdress = m_debuggingInfo[(int)DebuggingInfo.RoomManagerAddress];
    m_ddDatabaseType.SetSelection(m_debuggingInfo[(int)DebuggingInfo.DatabaseType]);
    m_ddDatabase.SetSelection(m_debuggingInfo[(int)DebuggingInfo.Database]);
    // As with the Photon type, the dropdown order must match DataBaseMode's order.
    Global.CurrentDBMode = (Global.DataBaseMode)m_ddDatabase.GetSelectedIndex();
    m_databaseAddressField.SetValue(m_debuggingInfo[(int)DebuggingInfo.DatabaseAddress]);
    Global.OnlineDBAccessAddress = m_debuggingInfo[(int)DebuggingInfo.DatabaseAddress];
    m_databasePortField.SetValue(m_debuggingInfo[(int)DebuggingInfo.DatabasePort]);
    Global.OnlineBDAccessPort = m_debuggingInfo[(int)DebuggingInfo.DatabasePort];
    // With the default "Local", this is false and the database dropdown starts hidden.
    // OnDatabaseTypeChange instead tests index 0, so "Online" must be the first entry for both
    // checks to agree.
    m_isOnlineDB = m_debuggingInfo[(int)DebuggingInfo.DatabaseType] == "Online";
    m_ddDatabase.gameObject.SetActive(m_isOnlineDB);
    m_initialized = true;
  }

  private void Update() {
    if (m_updatePos) UpdatePanelPosition();

  }

  /// <summary>
  /// Update the position of the panel
  /// </summary>
  private void UpdatePanelPosition() {
    // With DisplayTime 0.5 and frames of 0.02 s, opening takes 25 frames. The clamp stops the last
    // step from overshooting.
    if (m_display && m_displayTimer < this.DisplayTime) {
      this.m_displayTimer += Time.deltaTime;
      if (m_displayTimer > this.DisplayTime) {
        this.m_displayTimer = this.DisplayTime;
      }
    } else if (!m_display && m_displayTimer > 0f) {
      this.m_displayTimer -= Time.deltaTime;
      if (m_displayTimer < 0f) {
        this.m_displayTimer = 0f;
      }
    }
    // Keeps updating while the timer hasn't reached the end for the current direction. Exact
    // equality works because the clamps above assign DisplayTime or 0 exactly.
    this.m_updatePos = m_display ? !(this.m_displayTimer == DisplayTime) : !(this.m_displayTimer == 0f);

    // For example, a timer of 0.25 with DisplayTime 0.5 gives t = 0.5, placing the panel at half
    // of m_openPosY.
    this.m_currentPos.y = Mathf.Lerp(0f, this.m_openPosY, this.m_displayTimer / this.DisplayTime);

    this.transform.localPosition = this.m_currentPos;
  }

  /// <summary>
  /// Toggle the panel visibility
  /// </summary>
  public void ToggleDisplay() {
    // Start left the object inactive, so it has to be switched on for Update to animate in either
    // direction.
    gameObject.SetActive(true);
    this.m_display = !this.m_display;
    this.m_updatePos = true;
    // Loads defaults only if LoadConfig has not run yet, such as when the panel is toggled before
    // Start.
    if (this.m_display && !this.m_initialized) LoadConfig();
  }

  /// <summary>
  /// Save the config currently chosen in variables
  /// </summary>
  public void SaveConfig(bool _saveInFile = true) {
    Debug.Log("Save Config");
    // DatabaseManager.IsOnline picks NetworkLoadLevel's default level, so this also changes which
    // scene is used as the default.
    DatabaseManager.IsOnline = m_isOnlineDB;
    Global.ConnectMaster.CurrentPhotonType = (ConnectPhotonMaster.PhotonType)m_ddPhotonType.GetSelectedIndex();
    Global.ConnectMaster.PhotonMasterServerAdress = m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress];
    Global.ConnectMaster.RoomManagerAdress = m_debuggingInfo[(int)DebuggingInfo.RoomManagerAddress];
    Global.CurrentDBMode = (Global.DataBaseMode)m_ddDatabase.GetSelectedIndex();
    Global.OnlineDBAccessAddress = m_debuggingInfo[(int)DebuggingInfo.DatabaseAddress];
    Global.OnlineBDAccessPort = m_debuggingInfo[(int)DebuggingInfo.DatabasePort];
  }
  #region All Callbacks

  private void OnDatabaseTypeChange(string _dbTypeName) {
    if (m_initialized) {
      m_debuggingInfo[(int)DebuggingInfo.DatabaseType] = _dbTypeName;
      // Index 0 of the database type list means online. The database dropdown, address and port
      // rows are shown only in that case.
      m_isOnlineDB = m_ddDatabaseType.GetSelectedIndex() == 0;
      m_ddDatabase.gameObject.SetActive(m_isOnlineDB);
      m_databaseAddressField.transform.parent.gameObject.SetActive(m_isOnlineDB);
      m_databasePortField.transform.parent.gameObject.SetActive(m_isOnlineDB);
    }
  }

  private void OnDatabaseChange(string _database) {
    if (m_initialized) {
      m_debuggingInfo[(int)DebuggingInfo.Database] = _database;
    }
  }

  /// <summary>
  /// Unlike the other callbacks, the address and port handlers record values even before
  /// initialization.
  /// </summary>
  private void OnDatabaseAddressChange(string _databaseAddress) {
    m_debuggingInfo[(int)DebuggingInfo.DatabaseAddress] = _databaseAddress;
  }

  private void OnDatabasePortChange(string _databasePort) {
    m_debuggingInfo[(int)DebuggingInfo.DatabasePort] = _databasePort;
  }

  private void OnPhotonTypeChange(string _photonTypeName) {
    if (m_initialized) {
      m_debuggingInfo[(int)DebuggingInfo.PhotonType] = _photonTypeName;
      m_photonNetworkAddressField.transform.parent.gameObject.SetActive(_photonTypeName == "Network");
      this.m_setPhotonAddressIpButton.gameObject.SetActive(_photonTypeName == "Network");
    }
  }

  private void OnPhotonNetworkAddressChange(string _address) {
    if (m_initialized) {
      m_debuggingInfo[(int)DebuggingInfo.PhotonNetworkAddress] = _address;
    }
  }

  private void OnRoomMamangerAddressChange(string _address) {
    if (m_initialized) {
      m_debuggingInfo[(int)DebuggingInfo.RoomManagerAddress] = _address;
    }
  }

  /// <summary>
  /// The field is filled first and then read back through the normal callback, so the array holds
  /// exactly what the field shows.
  /// </summary>
  private void SetCurrentIPToPhotonAddress() {
    m_photonNetworkAddressField.SetValue(Global.GetLocalIpAddress());
    OnPhotonNetworkAddressChange(m_photonNetworkAddressField.GetValue());
  }

  private void SetCurrentIPToRoomManagerAddress() {
    m_roomManagerAddressField.SetValue(Global.GetLocalIpAddress());
    OnRoomMamangerAddressChange(m_roomManagerAddressField.GetValue());
  }

  private void ShowPhotonTypeToolTip() {
    UICapacityToolTip.ShowText(
      "Cloud : Use Photon Cloud service\n" +
      "Network : Use a local Photon Network\n" +
      "Offline : Offline play (can play normally, but can't join a game and nobody can join yours)");
  }
  private void ShowPhotonNetworkAddressToolTip() { UICapacityToolTip.ShowText("Local IP Address of the computer running the Photon Network"); }
  private void ShowRoomManagerAddressToolTip() { UICapacityToolTip.ShowText("Local IP Address of the computer running the Room Manager Application"); }
  private void ShowDatabaseTypeToolTip() {
    UICapacityToolTip.ShowText("Online : Can only be used be developpers for now\n" +
      "Local : Use local database (Corsair_SQLite.db placed in Resources Folder)");
  }
  private void ShowSetCurrentIpToolTip() { UICapacityToolTip.ShowText("Set current local ip address"); }

  /// <summary>
  /// Showing an empty string is how the tooltip is cleared.
  /// </summary>
  private void HideToolTip() { UICapacityToolTip.ShowText(string.Empty); }

  /// <summary>
  /// Unlike the call in Start, the save button passes true.
  /// </summary>
  private void OnSaveConfigPressed() {
    SaveConfig(true);
  }

  #endregion
}
