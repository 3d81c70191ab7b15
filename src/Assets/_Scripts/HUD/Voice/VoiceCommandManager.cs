/*
 * Drives a keyboard menu of team voice commands on the HUD. While the game has focus, Update
 * passes the current CommandState to UpdateState, which polls the keys for that state. SwitchState
 * runs the old state's End step and then the new state's Start step, and these show or hide the
 * four panes found in Start. Choosing a command builds a tagged message in SendCommand, which
 * sends it through the RPC manager, posts it to team chat and returns the menu to Inactive.
 * ReceiveCommand is where incoming commands arrive, and it shows them only to the sender's team.
 */
using UnityEngine;

public class VoiceCommandManager : MonoBehaviour {
  public Color CommandColor;
  
  /// <summary>
  /// Set in Start and cleared in OnDestroy, so it is null before the first Start runs and after the
  /// object is destroyed.
  /// </summary>
  public static VoiceCommandManager Instance;
  
  #region State
  private enum CommandState{
    Inactive,
    Action,
    Part,
    Misc
  }
  CommandState m_commandState;
  #endregion

  /// <summary>
  /// Index 0 is the Commands root and indices 1 to 3 are its Action, Part and Misc children, so
  /// hiding index 0 hides the whole menu.
  /// </summary>
  GameObject[] m_panes = new GameObject[4];
  AlertManager m_commandManager;

  FocusTargetDisplay m_focus = null;
  
  /// <summary>
  /// Chosen in Action state: true after T, false after G. UpdatePart reads it to pick the attack or
  /// defend text and the t or g tag.
  /// </summary>
  bool m_attack;

  #region Commands
  string[] m_actionMessages = { "Yes", "No", "I Need Backup" };

  string   m_focusMessage = "Focus ";
  string   m_attackMessage = "Attack ";
  string   m_defendMessage = "Defend ";

  string[] m_partMessages = { "Radar", "Comm Tower", "Repair Station", "Force Field Gen", "Cannon", "Ammo Depot", "Main Deck", "Core", "Hull" };
  #endregion

  /// <summary>
  /// Indexed by menu slot, so slot i is selected with key i+1. The tenth entry maps to the 0 key,
  /// which is past the nine slots that UpdatePart reads.
  /// </summary>
  KeyCode[] m_numberCodes = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0 };

  #region Unity callbacks
  //------------------------------------------
  void Start(){
    m_panes[0] = transform.Find("Commands").gameObject;
    m_panes[1] = m_panes[0].transform.Find("1-Action").gameObject;
    m_panes[2] = m_panes[0].transform.Find("2-Part").gameObject;
    m_panes[3] = m_panes[0].transform.Find("3-Misc").gameObject;

    CloseAll();

    m_commandManager = transform.Find("MessageDisplay").GetComponent<AlertManager>();

    Instance = this;
  }

  //------------------------------------------
  void Update(){
    // All menu input is ignored while the game lacks focus. Space closes the menu from any state,
    // after that state's own key handling for this frame.
    if(NetworkLoadLevel.FocusOnGame)
    {
      UpdateState(m_commandState);

      if (Input.GetKeyDown(KeyCode.Space)){
        CloseAll();
      }
    }
  }
  #endregion

  #region State Machine updates
  //------------------------------------------
  void StartState(CommandState _state){
    if (_state == CommandState.Inactive){
      StartInactive();
    } else if (_state == CommandState.Action){
      StartAction();
    } else if (_state == CommandState.Part){
      StartPart();
    } else if (_state == CommandState.Misc){
      StartMisc();
    }
  }

  //------------------------------------------
  void UpdateState(CommandState _state){
    if (_state == CommandState.Inactive){
      UpdateInactive();
    } else if (_state == CommandState.Action){
      UpdateAction();
    } else if (_state == CommandState.Part){
      UpdatePart();
    } else if (_state == CommandState.Misc){
      UpdateMisc();
    }
  }

  //------------------------------------------
  void EndState(CommandState _state){
    if (_state == CommandState.Inactive){
      EndInactive();
    } else if (_state == CommandState.Action){
      EndAction();
    } else if (_state == CommandState.Part){
      EndPart();
    } else if (_state == CommandState.Misc){
      EndMisc();
    }
  }

  //------------------------------------------
  void StartInactive(){
    CloseAll();
  }
  
  //------------------------------------------
  void UpdateInactive(){
    // V opens the menu. In Action state the same key moves on to Misc.
    if (Input.GetKeyDown(KeyCode.V)){
      SwitchState(CommandState.Action);
    }
  }

  //------------------------------------------
  void EndInactive(){

  }

  //------------------------------------------
  void StartAction(){
    m_panes[0].SetActive(true);
    m_panes[1].SetActive(true);
  }
  
  //------------------------------------------
  void UpdateAction(){
    if (Input.GetKeyDown(KeyCode.T)){
      SwitchState(CommandState.Part);
      m_attack = true;
    } else if (Input.GetKeyDown(KeyCode.G)){
      SwitchState(CommandState.Part);
      m_attack = false;
    } else if (Input.GetKeyDown(KeyCode.V)){
      SwitchState(CommandState.Misc);
    } else if (Input.GetKeyDown(KeyCode.F)){

      // The focus display is looked up on first use and then cached.
      if (m_focus == null){
        m_focus = Global.HudCamera.Hud.FocusTargetDisplay;
      }
      
      if (m_focus.HasTarget()){
        // Parts get a leading article: a part focus named Core yields "Focus the Core [vf]". With
        // no target, the menu closes after the alert.
        SendCommand(m_focusMessage + (m_focus.IsTargetPart() ? "the " : string.Empty) + m_focus.FocusName + " [vf]");
      } else {
        m_commandManager.Alert("No focus target", CommandColor);
        CloseAll();
      }
    }

    // Slots 1 to 3 send the fixed replies. Key 2 sends "No [v2]".
    for (int i = 0; i < m_actionMessages.Length; i++){
      if (Input.GetKeyDown(m_numberCodes[i])){
        SendCommand(m_actionMessages[i] + " [v" + (i+1) + "]");
      }
    }
  }

  //------------------------------------------
  void EndAction(){
    // Only the Action pane is hidden. The Commands root stays visible so the next pane can show
    // inside it.
    m_panes[1].SetActive(false);
  }

  //------------------------------------------
  void StartPart(){
    m_panes[2].SetActive(true);
  }

  //------------------------------------------
  void UpdatePart(){
    // Trace: after T, key 3 gives i = 2 and sends "Attack the Repair Station [vt3]". After G, the
    // same key sends "Defend the Repair Station [vg3]".
    for (int i = 0; i < 9; i++){
      if (Input.GetKeyDown(m_numberCodes[i])){
        SendCommand((m_attack ? m_attackMessage : m_defendMessage) + "the " + m_partMessages[i] + " [v" + (m_attack ? "t" : "g") + (i+1) + "]");
      }
    }
  }

  //------------------------------------------
  void EndPart(){

  }

  //------------------------------------------
  void StartMisc(){
    m_panes[3].SetActive(true);
  }
  
  //------------------------------------------
  void UpdateMisc(){

  }

  //------------------------------------------
  void EndMisc(){

  }


  //------------------------------------------
  void SwitchState(CommandState _state){
    // End runs before the state changes and Start runs after it, so each hook acts on the state it
    // belongs to.
    EndState(m_commandState);
    
    m_commandState = _state;
    
    StartState(m_commandState);
  }

  //------------------------------------------
  void CloseAll(){
    // Sets the state directly without running EndState or StartState. This is also the whole of
    // StartInactive.
    foreach(GameObject pane in m_panes){
      pane.SetActive(false);
    }
    
    m_commandState = CommandState.Inactive;
  }

  //------------------------------------------
  void SendCommand(string _message){
    // The command goes out over the network tagged with the sender's team and is echoed to team
    // chat. The menu is then closed by switching to Inactive.
    string name = Global.LocalPlayerSystem.PlayerName;
    Global.RPCManager.SendVoiceCommand(name, _message, Global.LocalPlayerSystem.TeamID);
    Global.HudCamera.Hud.GamePlayChat.SendChatFromLocalPlayer(_message, ChatMessage.MessageType.TEAM);
    SwitchState(CommandState.Inactive);
  }

  //------------------------------------------
  public void ReceiveCommand(string _sender, string _message, int _teamID){
    // Commands from another team are dropped, so only teammates see the alert.
    if (Global.LocalPlayerSystem.TeamID == _teamID){
      m_commandManager.Alert(_sender + " : " + _message, CommandColor);
    }
  }
  #endregion

  //------------------------------------------
  void OnDestroy(){
    Instance = null;
  }
}
