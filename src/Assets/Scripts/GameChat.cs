/*
 * Draws and feeds the chat box shown in game and in the docking bay, built on ChatSystem. Awake
 * sizes two layouts from the screen, and Update reapplies the one selected by m_isInDockingBay
 * every frame. OnGUI calls Show while the HUD is enabled: Show handles Escape, draws through
 * RenderGUI, then handles Return, with focus routed through NetworkLoadLevel. SendChatMessage is
 * the RPC entry point: it filters by type and team, stamps the time, picks a color, plays a sound
 * and stores the message with AddMessage. The SendOfflineMessage overloads push local messages
 * through the same path.
 */
using UnityEngine;
using System;

public class GameChat : ChatSystem
{
    [SerializeField]
    private bool m_isInDockingBay;
    public Vector2 InDockSize;
    public Vector2 InDockPosition;
    public Vector2 OutDockSize;
    public Vector2 OutDockPosition;
    public AudioSource ReceiveSound;
    public AudioSource AlertSound;

    #region Methods & Functions

    void Awake()
    {
        // Registers with NetworkLoadLevel before the base initialisation runs.
        NetworkLoadLevel.Chat = this;
        base.Awake();

        // On a 1280x720 screen this gives an in-dock box 457.14 wide and an out-of-dock box 320
        // wide, both 144 high. The in-dock box sits at (162.86, 536) and the out-of-dock box at
        // (20, 412). The integer divisions truncate, so 1366/4 gives 341.
        InDockSize.x = Screen.width / 2.8f;
        OutDockSize.x = m_chatWidth = Screen.width / 4;

        InDockSize.y = OutDockSize.y = m_chatHeight = Screen.height / 5;

        InDockPosition.x = Screen.width / 2 - (InDockSize.x + 20);
        InDockPosition.y = Screen.height - (InDockSize.y + 40);
        OutDockPosition.x = m_chatZonePosX = 20;
        OutDockPosition.y = m_chatZonePosY = Screen.height - 2*m_chatHeight - 20;

        // Messages typed here go to the team channel by default.
        m_sendTo = SendTo.TEAM;

        // SendChatMessage reads Lobby.LocalPlayerSystem to learn the local team, so this lookup
        // must succeed before any message arrives.
        GameObject lobbyObject = GameObject.Find("Lobby");
        if (lobbyObject)
        {
            Lobby = lobbyObject.GetComponent<LobbySystem>();
        }
        else
        {
            Debug.LogError("Could not find Lobby");
        }

    }

    void Update()
    {
        // Every frame this overwrites the m_chat size and position fields, so values assigned to
        // them elsewhere last only until the next Update.
        SetIsInDock(m_isInDockingBay);
    }

    /// <summary>
    /// Send a message locally that the PlayerSystem received
    /// </summary>
    public void SendOfflineMessage(string _message, bool _friendly)
    {
        // The sender is empty and the team is -1, so SendChatMessage plays no ReceiveSound. Only
        // the enemy variant plays AlertSound.
        ChatMessage.MessageType msgType = _friendly ? ChatMessage.MessageType.GENERAL_ALLY : ChatMessage.MessageType.GENERAL_ENEMY;

        SendChatMessage(_message, string.Empty, (int)msgType, -1);
        
        if (!_friendly)
        {
            AlertSound.Play();
        }
    }

    /// <summary>
    /// Send a message locally that the PlayerSystem received
    /// </summary>
    public void SendOfflineMessage(string _message)
    {
        // Neutral offline messages always play the alert sound.
        ChatMessage.MessageType msgType = ChatMessage.MessageType.GENERAL_NEUTRAL;

        SendChatMessage(_message, string.Empty, (int)msgType, -1);

        AlertSound.Play();
    }

    public override void Show()
    {
        // A zero-size button named "Dummy" gives RenderGUI something to focus when the chat is not
        // focused, which pulls keyboard focus off the input field.
        GUI.SetNextControlName("Dummy");
        GUI.Button(new Rect(0, 0, 0, 0), "");

        if (NetworkLoadLevel.FocusOnChat)
        {
            // In the docking bay, Escape only drops chat focus; in game, it hands focus back to
            // the game.
            if (HandleEscape())
            {
                if (m_isInDockingBay)
                {
                    NetworkLoadLevel.SetFocusOnChat(false);
                }
                else
                {
                    NetworkLoadLevel.SetFocusOnGame(true);
                }
            }
        }
        RenderGUI();

        // Runs after RenderGUI, so Return is handled after the input field has been drawn this
        // pass.
        UpdateKeyboardEvent();
    }

    protected override void UpdateKeyboardEvent()
    {
        if (NetworkLoadLevel.FocusOnChat)
        {
            // Return leaves the chat in the same way as Escape in Show, depending on whether the
            // docking bay is shown.
            if (HandleReturn())
            {
                if (m_isInDockingBay)
                {
                    NetworkLoadLevel.SetFocusOnChat(false);
                }
                else
                {
                    NetworkLoadLevel.SetFocusOnGame(true);
                }
            }
        }
    }

    protected override void RenderGUI()
    {
        GUILayout.BeginArea(new Rect(m_chatZonePosX, m_chatZonePosY, m_chatWidth, m_chatHeight));

        m_scrollPos = GUILayout.BeginScrollView(m_scrollPos, false, false);

        for (int i = 0; i < m_messages.Count; i++)
        {
            GUILayout.BeginHorizontal();

            GUI.color = Global.GRAY;
            // The send time is drawn in gray in a fixed 40-pixel column.
            GUILayout.Label(m_messages[i].SentTime + " ", GUILayout.Width(40));

            GUI.color = Color.white;
            // Green is used when ColorID is 1 or the type is GENERAL_ALLY, red when ColorID is 2
            // or the type is GENERAL_ENEMY, and white otherwise.
            if (m_messages[i].ColorID == 1 || m_messages[i].Type == ChatMessage.MessageType.GENERAL_ALLY)
            {
                GUI.color = Global.LIGHT_GREEN;
            }
            else if (m_messages[i].ColorID == 2 || m_messages[i].Type == ChatMessage.MessageType.GENERAL_ENEMY)
            {
                GUI.color = Global.LIGHT_RED;
            }

            if (m_messages[i].Sender != string.Empty)
            {
                GUIContent senderLabel = new GUIContent(m_messages[i].Sender + ":");
                float senderLabelWidth = GUI.skin.label.CalcSize(senderLabel).x;

                // Neutral messages never show the sender label.
                if (m_messages[i].Type != ChatMessage.MessageType.GENERAL_NEUTRAL)
                {
                    GUILayout.Label(senderLabel, GUILayout.Width(senderLabelWidth));
                }
            }
            // Types ordered before GENERAL_NEUTRAL show their text in white, so only the sender
            // label keeps the team color.
            if ((int)m_messages[i].Type < (int)ChatMessage.MessageType.GENERAL_NEUTRAL)
            {
                GUI.color = Color.white;
            }

            GUILayout.Label(m_messages[i].Message);

            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        GUI.color = Color.white;
        if (NetworkLoadLevel.FocusOnChat)
        {
            GUI.SetNextControlName("InputField");
            // The input field exists only while the chat has focus.
            m_chatInput = GUILayout.TextField(m_chatInput);
        }

        if (NetworkLoadLevel.FocusOnChat)
        {
            GUI.FocusControl("InputField");
        }
        else
        {
            GUI.FocusControl("Dummy");
        }

        GUILayout.EndArea();
    }

    public void SetIsInDock(bool _inDock)
    {
        m_isInDockingBay = _inDock;
        // Copies the selected layout into the fields that RenderGUI draws with.
        m_chatHeight = m_isInDockingBay ? InDockSize.y : OutDockSize.y;
        m_chatWidth = m_isInDockingBay ? InDockSize.x : OutDockSize.x;
        m_chatZonePosX = m_isInDockingBay ? InDockPosition.x : OutDockPosition.x;
        m_chatZonePosY = m_isInDockingBay ? InDockPosition.y : OutDockPosition.y;
    }

    #region RPCS
    [RPC]
    public override void SendChatMessage(string _text, string _sender, int _type, int _teamID)
    {
        ChatMessage.MessageType msgType = (ChatMessage.MessageType)_type;

        // Team 0 is used when there is no local player yet.
        int myTeamID = Lobby.LocalPlayerSystem ? Lobby.LocalPlayerSystem.TeamID : 0;

        // Team messages appear only for players on the same team; the other listed types always
        // appear, and any unlisted type is dropped.
        if (msgType == ChatMessage.MessageType.GENERAL_NEUTRAL ||
            msgType == ChatMessage.MessageType.GENERAL_ALLY ||
            msgType == ChatMessage.MessageType.GENERAL_ENEMY ||
            msgType == ChatMessage.MessageType.ADMIN ||
            msgType == ChatMessage.MessageType.PRIVATE ||
            (msgType == ChatMessage.MessageType.TEAM && myTeamID == _teamID)
            )
        {
            // The hour is not padded but the minute is, so 9:05 prints as "9:05".
            string time = DateTime.Now.Hour + ":" + (DateTime.Now.Minute > 9 ? DateTime.Now.Minute.ToString() : "0" + DateTime.Now.Minute);

            short msgColorID = 0;

            if (msgType != ChatMessage.MessageType.GENERAL_NEUTRAL)
            {
                // Non-neutral messages get 1 when the team matches or the type is ally, and 2
                // otherwise. An offline enemy message, with team -1, shows in red unless the local
                // team is -1.
                if (myTeamID == _teamID || msgType == ChatMessage.MessageType.GENERAL_ALLY)
                {
                    msgColorID = 1;
                }
                else if(myTeamID != _teamID || msgType == ChatMessage.MessageType.GENERAL_ENEMY)
                {
                    msgColorID = 2;
                }
            }

            // The receive sound plays only for messages from other player names that are not
            // offline messages, which use team -1.
            if (_sender != PhotonNetwork.player.name && _teamID != -1)
            {
                ReceiveSound.Play();
            }

            ChatMessage msg = new ChatMessage(_text, _sender, time, msgType, msgColorID);
            AddMessage(msg);
        }

    }

    #endregion
    #endregion

    #region Monobehaviors

    void OnGUI()
    {
        // Nothing is drawn or handled while the HUD is disabled.
        if (Global.HudEnabled)
            Show();
    }
    #endregion
}
