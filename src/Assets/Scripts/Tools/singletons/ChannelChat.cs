/*
 * Shows a toggleable chat window drawn with Unity's immediate-mode GUI, with channel tabs, a
 * scrolling message history and a text input. Update toggles the window with F7 while networked
 * and outside the "GamePlay" scene. OnGUI draws it every frame and moves keyboard focus between
 * the input field and a hidden "Dummy" control. Sending passes the input, sender name and selected
 * channel to the server by RPC, and received messages arrive through the SendChatMessage RPC into
 * m_messages. Awake registers the instance in Global.GeneralChat and keeps it alive across scene
 * loads.
 */
#region USINGS
using System.Collections.Generic;

using UnityEngine;
#endregion

public class ChannelChat : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_currentPos = new Vector2(0f, (float)Screen.height);
    private int m_selectedChannel;
    /// <summary>
    /// Window top while shown, two thirds down the screen: on a 1080-pixel screen this is 1080 ×
    /// 0.66 = 712.8.
    /// </summary>
    private Vector2 m_targetPos = new Vector2(0f, Screen.height * 0.66f);
    /// <summary>
    /// Awake uses this only as the list's starting capacity. The trim in AddMessage uses its own
    /// limit of 15.
    /// </summary>
    public int ChatCapacity = 20;

    private Rect m_chatWindow;

    public string[] ChannelsName = new string[] { "General", "Flood" };

    public AnimationCurve SpeedCurve;

    private float m_evaluate;
    private bool m_show = false;

    /// <summary>
    /// Half the screen width and a third of its height: 1920×1080 gives 960×356.4.
    /// </summary>
    private Vector2 m_windowSize = new Vector2(Screen.width * 0.5f, Screen.height * 0.33f);

    private List<ChatMessage> m_messages;

    private bool m_initBoxStyle;
    private Vector2 m_scrollBarPos = Vector2.zero;
    private string m_chatInput = string.Empty;
    private bool m_chatFocused = false;

    void Awake()
    {
        // Keeps the chat and its history across scene loads. OnLevelWasLoaded hides the window
        // when "GamePlay" loads.
        DontDestroyOnLoad(this);

        m_messages = new List<ChatMessage>(ChatCapacity);

        Global.GeneralChat = this;

        // Mouse hit-testing uses this rectangle, so it must follow m_currentPos, which Update
        // copies into it on each toggle.
        m_chatWindow = new Rect(m_currentPos.x, m_currentPos.y, m_windowSize.x, m_windowSize.y);

    }
	
	void Start ()
    {
	}
	
	void Update ()
    {
        // The toggle works only outside GamePlay and while this peer is a client or a server.
        if (Application.loadedLevelName != "GamePlay")
        {
            if (Network.peerType != NetworkPeerType.Disconnected)
            {
                if (Input.GetKeyDown(KeyCode.F7))
                {
                    m_show = !m_show;
                    m_currentPos.y = m_show ? m_targetPos.y : 0;
                    m_chatFocused = m_show;

                    m_chatWindow.x = m_currentPos.x;
                    m_chatWindow.y = m_currentPos.y; 
                }
            }
        }
	}

    private void AddMessage(ChatMessage _message)
    {
        m_messages.Add(_message);

        // Keeps at most 15 messages by dropping the oldest. The infinite y offset makes the next
        // OnGUI scroll to the bottom.
        if (m_messages.Count > 15)
        {
            m_messages.RemoveAt(0);
        }

        m_scrollBarPos = new Vector2(0f, float.PositiveInfinity);
    }

    protected void SendChat()
    {
        // Uses "Guest" when no local player system is set.
        string senderName = (Global.LocalPlayerSystem) ? Global.LocalPlayerSystem.PlayerName : "Guest";
        networkView.RPC("SendChatMessageToServer", RPCMode.Server, m_chatInput, senderName, m_selectedChannel);
        m_chatInput = string.Empty;
    }

    private void ChangeChannel(int _oldChannel, int _newChannel)
    {
        // Local history is cleared before the server hears of the switch, so old-channel lines
        // disappear at once.
        ClearHistory();
        networkView.RPC("SendChangeChannel", RPCMode.Server, Network.player, _oldChannel, _newChannel);
        m_selectedChannel = _newChannel;
    }

    private void ClearHistory()
    {
        m_messages.Clear();
    }

    [RPC]
    private void SendChatMessage(string _chatInput, string _sender)
    {
        // Minutes are zero-padded but hours are not: 9:05 gives "9:05" and 14:30 gives "14:30".
        string hour = System.DateTime.Now.Hour + ":" + (System.DateTime.Now.Minute > 9 ? System.DateTime.Now.Minute.ToString() : "0" + System.DateTime.Now.Minute.ToString());

        // Every received message is typed ALL, so OnGUI always shows its sender label.
        ChatMessage newMessage = new ChatMessage(_chatInput, _sender, hour, ChatMessage.MessageType.ALL);
        m_messages.Add(newMessage);
    }

    [RPC]
    private void SendChatMessageToServer(string _chatInput, string _sender, int _channelID)
    {
    }

    [RPC]
    private void SendChangeChannel(NetworkPlayer _player, int _oldChannel, int _newChannel)
    {
    }

    private void UpdateKeyboardEvent()
    {
        if (Event.current.type == EventType.KeyDown)
        {
            // Enter sends only non-empty input. Escape drops focus only when there is text in the
            // field.
            if (Event.current.character == '\n')
            {
                if (m_chatInput.Length > 0)
                    SendChat();
            }
            else if (Event.current.keyCode == KeyCode.Escape)
            {
                if (m_chatInput.Length > 0)
                {
                    GUI.FocusControl("Dummy");
                    m_chatFocused = false;
                }
            }
            else if (Event.current.keyCode == KeyCode.F7)
            {
                // Consuming F7 keeps the toggle key from reaching the text field.
                Event.current.Use();
            }
        }
    }

    private void UpdateMouseEvent()
    {
        if (Event.current.type == EventType.MouseDown)
        {
            // A click outside the window gives up focus and a click inside takes it, so typing
            // reaches the game or the chat accordingly.
            if (!m_chatWindow.Contains(Event.current.mousePosition))
            {
                GUI.FocusControl("Dummy");
                m_chatFocused = false;
            }
            else
                m_chatFocused = true;
        }
    }

    private void OnGUI()
    {
        if (!m_initBoxStyle)
        {
            // GUIStyle is a reference type, so this edits the shared skin's box style. The 1×1
            // black texture stretches into a solid black background.
            GUIStyle style = GUI.skin.box;

            Texture2D texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.black);
            texture.Apply();

            style.normal.background = texture;
            GUI.skin.box = style;
            m_initBoxStyle = true;
        }

        if (m_show)
        {
            // A zero-size, invisible button gives GUI.FocusControl("Dummy") somewhere to send
            // focus away from the input field.
            GUI.SetNextControlName("Dummy");
            GUI.Button(new Rect(0, 0, 0, 0), string.Empty);

            UpdateKeyboardEvent();
            UpdateMouseEvent();

            GUI.Box(new Rect(m_currentPos.x, m_currentPos.y, m_windowSize.x, m_windowSize.y), ChannelsName[m_selectedChannel]);

            GUI.color = Color.white;

            GUILayout.BeginArea(new Rect(m_currentPos.x, m_currentPos.y, m_windowSize.x, m_windowSize.y));

            GUILayout.BeginHorizontal();
            for (int i = 0; i < ChannelsName.Length; i++)
            {
                if (GUILayout.Button(ChannelsName[i], GUILayout.Width(70)))
                {
                    // Clicking the tab that is already selected does nothing.
                    if (m_selectedChannel != i)
                        ChangeChannel(m_selectedChannel, i);
                }
            }
            GUILayout.EndHorizontal();

            m_scrollBarPos = GUILayout.BeginScrollView(m_scrollBarPos, false, true);
            {
                for (int i = 0; i < m_messages.Count; i++)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("(" + m_messages[i].SentTime + ")", GUILayout.Width(40));

                    GUIContent senderGUI = new GUIContent(" <" + m_messages[i].Sender + ">");
                    float senderWidth = GUI.skin.label.CalcSize(senderGUI).x;

                    // Neutral general messages hide the sender. Other types get a label sized
                    // exactly to the sender text.
                    if (m_messages[i].Type != ChatMessage.MessageType.GENERAL_NEUTRAL)
                        GUILayout.Label(senderGUI, GUILayout.Width(senderWidth));
                    
                    GUILayout.Label(m_messages[i].Message);
                    
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndScrollView();

            GUILayout.BeginHorizontal();

            GUI.SetNextControlName("InputField");

            m_chatInput = GUILayout.TextField(m_chatInput);

            // Focus is reasserted every frame while m_chatFocused is set, so the field keeps the
            // keyboard until a click or Escape clears the flag.
            if (m_chatFocused)
                GUI.FocusControl("InputField");

            {
                if (GUILayout.Button("Send", GUILayout.Width(100)))
                {
                    SendChat();
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // The window is forced closed when gameplay starts, because Update ignores F7 in that
        // scene.
        if (Application.loadedLevelName == "GamePlay")
            m_show = false;
    }

    #region Accessors

    /// <summary>
    /// True while the chat window is shown.
    /// </summary>
    public bool Active { get { return m_show; } }

    #endregion
}

public class ChatMessage
{
    /// <summary>
    /// Indexed by MessageType: the six entries cover ALL through GENERAL_ENEMY, and ADMIN (6) and
    /// LAST (7) fall outside it.
    /// </summary>
    public static string[] Attributes = new string[] { "[A]", "[T]", "[P]", string.Empty, string.Empty, string.Empty };

    public enum MessageType
    {
        ALL = 0,
        TEAM,
        PRIVATE,
        GENERAL_NEUTRAL,
        GENERAL_ALLY,
        GENERAL_ENEMY,
        ADMIN,
        LAST
    }

    public string Message;
    public string Sender;
    public string SentTime;
    public MessageType Type;
    public short ColorID;

    /// <summary>
    /// Type defaults to ALL and ColorID to 0 when they are omitted.
    /// </summary>
    public ChatMessage(string _message, string _sender, string _sentTime, MessageType _type = MessageType.ALL, short _colorID = 0)
    {
        Message = _message;
        Sender = _sender;
        SentTime = _sentTime;
        Type = _type;
        ColorID = _colorID;
    }
}
