/*
 * Base class for chat drawn with Unity's immediate-mode GUI. Show creates a zero-size "Dummy"
 * button to take focus, handles Escape while the chat has focus, lets subclasses draw through
 * RenderGUI, and then handles Return. Return either gives the chat focus or sends the typed text
 * by RPC, to everyone or to one private player. Incoming messages arrive in the virtual
 * SendChatMessage, which subclasses override. Awake publishes the instance in the static SP and
 * takes the lobby from Global.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatSystem : Photon.MonoBehaviour
{
    public enum SendTo
    {
        ALL = 0,
        TEAM,
        PRIVATE
    }

    protected List<ChatMessage> m_messages = new List<ChatMessage>();
    protected Vector2 m_scrollPos = Vector2.zero;
    protected float m_chatHeight;
    protected float m_chatWidth;
    protected string m_chatInput = string.Empty;
    protected float m_chatZonePosX;
    protected float m_chatZonePosY;
    protected SendTo m_sendTo;
    protected PhotonPlayer m_privatePlayer;

    public LobbySystem Lobby;

    public static ChatSystem SP;

    #region Unity methods

    protected void Awake()
    {
        SP = this;

        Lobby = Global.Lobby;
    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    protected void AddMessage(ChatMessage _message)
    {
        // The list lives on SP rather than this instance, and it keeps at most 15 entries: adding
        // a 16th removes the oldest.
        SP.m_messages.Add(_message);

        if (SP.m_messages.Count > 15)
        {
            SP.m_messages.RemoveAt(0);
        }

        // An infinite y scroll position keeps the view pinned to the newest message.
        m_scrollPos = new Vector2(0f, float.PositiveInfinity); 
    }

    protected void SendChat(PhotonTargets _target, ChatMessage.MessageType _type)
    {
        string name = string.Empty;

        // GENERAL_NEUTRAL messages go out with an empty sender; other types fall back to "Guest"
        // when there is no local player system.
        if(_type != ChatMessage.MessageType.GENERAL_NEUTRAL)
            name = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.PlayerName : "Guest";

        int teamID = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.TeamID : 0;
        // TEAM messages are also sent to all players and carry the sender's teamID.
        photonView.RPC("SendChatMessage", _target, m_chatInput, name, (int)_type, teamID);
        m_chatInput = string.Empty;
    }

    protected void SendChat(PhotonPlayer _target)
    {
        string name = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.PlayerName : "Guest";
        int teamID = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.TeamID : 0;
        // Only the chosen player gets this RPC, marked PRIVATE.
        photonView.RPC("SendChatMessage", _target, m_chatInput, name, (int)ChatMessage.MessageType.PRIVATE, teamID);
        m_chatInput = string.Empty;
    }

    protected void SendOfflineChat()
    {

    }

    public void ClearMessages()
    {
        m_messages.Clear();
    }

	/// <summary>
	/// Unlike SendChat, this leaves m_chatInput as it is, so a scripted message does not wipe what
	/// the user is typing.
	/// </summary>
	public void SendChatFromLocalPlayer(string _message, ChatMessage.MessageType _type)
	{	
		string name = string.Empty;

        if(_type != ChatMessage.MessageType.GENERAL_NEUTRAL)
            name = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.PlayerName : "Guest";

		int teamID = (Lobby.LocalPlayerSystem) ? Lobby.LocalPlayerSystem.TeamID : 0;
		photonView.RPC("SendChatMessage", PhotonTargets.All, _message, name, (int)_type, teamID);
	}

    #region RPC

    [RPC]
    public virtual void SendChatMessage(string _text, string _sender, int _type, int _teamID)
    {
    }

    #endregion

    #region Updates

    protected bool HandleReturn()
    {
        bool checkForSend = false;
        // The first Return gives the chat focus and the next one sends; empty input sends nothing.
        // The result says whether the key was Return, not whether anything was sent.
        if (Event.current.type == EventType.KeyDown && Event.current.character == '\n')
        {
            checkForSend = true;
            if (!NetworkLoadLevel.FocusOnChat)
            {
                NetworkLoadLevel.SetFocusOnChat(true);
            }
            else
            {
                if (m_chatInput.Length > 0)
                {
                    if (m_sendTo == SendTo.TEAM)
                    {
                        SendChat(PhotonTargets.All, ChatMessage.MessageType.TEAM);
                    }
                    else if (m_sendTo == SendTo.PRIVATE && m_privatePlayer != null)
                    {
                        SendChat(m_privatePlayer);
                    }
                    else
                    {
                        SendChat(PhotonTargets.All, ChatMessage.MessageType.ALL);
                    }
                }
            }
        }

        return checkForSend;
    }

    protected bool HandleEscape()
    {
        bool checkForEscape = false;

        if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape)
        {
            checkForEscape = true;

            if (m_chatInput.Length > 0)
                m_chatInput = string.Empty;

            // Moving focus to the Dummy button takes keyboard focus away from the text field.
            GUI.FocusControl("Dummy");
            NetworkLoadLevel.SetFocusOnChat(false);

        }
        return checkForEscape;
    }

    protected virtual void UpdateKeyboardEvent()
    {
        HandleReturn();
    }

    #endregion

    public virtual void Show()
    {
        // The Dummy control must exist in every GUI pass, or FocusControl in HandleEscape has
        // nothing to focus.
        GUI.SetNextControlName("Dummy");
        GUI.Button(new Rect(0, 0, 0, 0), string.Empty);

        if (NetworkLoadLevel.FocusOnChat)
            HandleEscape();

        RenderGUI();

        HandleReturn();
    }
    protected virtual void RenderGUI()
    {
    }
}
