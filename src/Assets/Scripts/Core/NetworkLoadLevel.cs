using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(PhotonView))]
public class NetworkLoadLevel : Photon.MonoBehaviour {
  private static bool m_focusOnGame = true;
  private static bool m_focusOnChat = false;

  private static bool m_lockKeyboard = false;
  private static float m_lockKeyboardTimer = 0f;

  public static int LastLevelPrefix = 0;

  private static string m_onlineDefaultLevel = "Menus_NGUI";
  private static string m_offlineDefaultLevel = "Menus_NGUI";

  public static GameChat Chat;

  private static bool m_joinTimedOutMessage = false;

  private void Awake() {
    DontDestroyOnLoad(this);
    photonView.group = 1;

    Application.LoadLevel(DefaultLevel);
    Application.targetFrameRate = 60;
  }

  private void Update() {

    if (Application.loadedLevelName == "GamePlay" && Input.GetKeyDown(KeyCode.Return)) SetFocusOnChat(!m_focusOnChat);


    if (!m_lockKeyboard && m_lockKeyboardTimer > 0f) {
      m_lockKeyboardTimer -= Time.deltaTime;
    }
  }

  public static void LockKeyboard() {
    m_lockKeyboard = true;
  }

  public static void ReleaseKeyboard() {
    m_lockKeyboard = false;
    m_lockKeyboardTimer = 0.5f;
  }

  public static void SetFocusOnGame(bool _focus) {
    m_focusOnGame = _focus;
    if (m_focusOnGame) {
      m_focusOnChat = false;
    }
#if !UNITY_WEBPLAYER
    Screen.lockCursor = _focus;
#endif
    Screen.showCursor = !_focus;

    if (Global.NGUICursor != null) {
      Global.NGUICursor.gameObject.SetActive(!_focus);
    }

  }
  public static void SetFocusOnChat(bool _focus) {
    if (_focus) SetFocusOnGame(!_focus);
    m_focusOnChat = _focus;
  }

  [RPC]
  public void LoadLevel(string _level, int _levelPrefix, bool _mouseFocus) {
    StartCoroutine(LoadLevelAsync(_level, _levelPrefix, _mouseFocus));
  }

  // Load a level we are connected to (all players are loading it: be sure to have the same scene in each client)
  IEnumerator LoadLevelAsync(string _level, int _levelPrefix, bool _mouseFocus) {
    Debug.Log("Loading level " + _level + " with prefix " + _levelPrefix);

    // LevelPrefix
    LastLevelPrefix = _levelPrefix;

    // Before loading another scene we disable the message queue
    // this avoids to send messages to the other clients in your current scene
    PhotonNetwork.isMessageQueueRunning = false;

    AsyncOperation async = Application.LoadLevelAsync(_level);
    yield return async;

    yield return new WaitForSeconds(0.2f);

    // We're in!

    SetFocusOnGame(false);
    SetFocusOnChat(false);

    // Send the event only to the registered receivers
    foreach (Transform go in ConnectedShipList.LoadLevelEventReceivers) {
      yield return new WaitForSeconds(0.1f);
      go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }

    yield return new WaitForSeconds(0.2f);
  }

  // Exit a level and reset position
  private void OnLeftRoom() {
    SetFocusOnGame(false);
    Global.ResetGameStarted();
    Application.LoadLevel(DefaultLevel);
  }

  public static void ResetToDefaultLevel() {
    SetFocusOnGame(false);
    Global.ResetGameStarted();
    Application.LoadLevel(DefaultLevel);
    m_joinTimedOutMessage = true;
  }

  private void OnLevelWasLoaded(int level) {
    if (m_joinTimedOutMessage) {
      m_joinTimedOutMessage = false;
      Global.MessageBox.Show("Joining attempt timed out");
    }
  }

  public static void ReturnToLobbyFromGame() {
    if (PhotonNetwork.isMasterClient) {
      PhotonNetwork.room.visible = true;
    }
    Global.ResetGameStarted();
    Application.LoadLevel(DefaultLevel);
    SetFocusOnGame(false);
  }

  public static bool FocusOnGame { get { return m_focusOnGame; } }
  public static bool FocusOnChat { get { return m_focusOnChat; } }
  public static string DefaultLevel { get { return DatabaseManager.IsOnline ? m_onlineDefaultLevel : m_offlineDefaultLevel; } }
  public static bool IsEscapeLocked { get { return m_lockKeyboard || m_lockKeyboardTimer > 0f; } }
}
