/*
 * Draws the lobby chat with Unity's immediate-mode GUI and filters incoming chat RPCs before they
 * reach the inherited message list. The GUI has a column of buttons, one per room player, next to
 * a scrolling message log, a text field and ALL/Team send buttons. Clicking a player button
 * privately sends any typed text to that player and makes them the private target, while ALL and
 * Team clear that target. Received messages are stamped with local time and tinted by comparing
 * the sender's team with the local player's team.
 */
using UnityEngine;

public class LobbyChat : ChatSystem
{
	protected int m_playerZoneWidth;

	private void Awake()
	{
		base.Awake();
		// Sizes are computed once from the screen, so the chat is half the screen wide, a quarter
		// high and 20 px above the bottom, with the player column a third of its width; at
		// 1280x720 that gives 640x180 at y=520 with a 213 px column.
		m_chatWidth = Screen.width/2;
		m_chatHeight = Screen.height/4;	
		m_chatZonePosY = Screen.height - m_chatHeight - 20;
		m_playerZoneWidth = (int)m_chatWidth/3;
	}

	// Use this for initialization
	void Start ()
	{
	}


	protected override void RenderGUI()
	{
		// Starting at a quarter of the screen width with a half-width chat centres the whole block
		// horizontally.
		GUILayout.BeginArea(new Rect(0 +Screen.width/4, m_chatZonePosY, m_playerZoneWidth, m_chatHeight)); // PLayer list buttons

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (GUILayout.Button("" + player, GUILayout.MaxWidth(100.0f), GUILayout.Height (17)))
			{	
				if (m_chatInput.Length > 0)
				{
					SendChat(player);
				}
				m_privatePlayer =  player;
			}
		}

		GUILayout.EndArea();
		

		GUILayout.BeginArea(new Rect(0 +Screen.width/4+m_playerZoneWidth, m_chatZonePosY, m_chatWidth-m_playerZoneWidth, m_chatHeight));
		m_scrollPos = GUILayout.BeginScrollView(m_scrollPos, false, true);

		GUI.color = Color.white;
		for (int i = 0 ; i < m_messages.Count ; i++)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("(" + m_messages[i].SentTime + ")", GUILayout.Width(40));
			// Neutral messages show only the time and the text, with no attribute tag or sender
			// name.
			if (m_messages[i].Type != ChatMessage.MessageType.GENERAL_NEUTRAL)
			{
				GUILayout.Label(ChatMessage.Attributes[((int)m_messages[i].Type)], GUILayout.Width(20));
			}
			// The colour applies only to the sender label and is reset to white before the message
			// text.
			if (m_messages[i].ColorID == 1)
				GUI.color = Color.green;
			else if (m_messages[i].ColorID == 2)
				GUI.color = Color.red;

			GUIContent content = new GUIContent(" <" + m_messages[i].Sender + ">");
			float width = GUI.skin.label.CalcSize(content).x;
			if (m_messages[i].Type != ChatMessage.MessageType.GENERAL_NEUTRAL)
			{
				GUILayout.Label(content, GUILayout.Width(width));
			}

			GUI.color = Color.white;
			GUILayout.Label (m_messages[i].Message);

			GUILayout.EndHorizontal();
		}
		GUILayout.EndScrollView();

		GUI.color = Color.white;
		GUILayout.BeginHorizontal();
		GUI.SetNextControlName("InputField");
		m_chatInput = GUILayout.TextField(m_chatInput, GUILayout.Width(Screen.width/3-120));

		// While the shared flag is set, the field is refocused on every GUI pass; when the player
		// clicks into the field, the flag is raised so other code knows chat has focus.
		if (NetworkLoadLevel.FocusOnChat)
		{
			GUI.FocusControl("InputField");
		}

		if (GUI.GetNameOfFocusedControl () == "InputField")
		{
			if (!NetworkLoadLevel.FocusOnChat)
			{
				NetworkLoadLevel.SetFocusOnChat(true);
			}
		}

		if (GUILayout.Button("ALL", GUILayout.Height(17), GUILayout.Width(50)))
		{	
			m_sendTo =  SendTo.ALL;
			m_privatePlayer =  null;		
			if (m_chatInput.Length > 0)
			{
				SendChat(PhotonTargets.All, ChatMessage.MessageType.ALL);
			}
		}

		if (GUILayout.Button("Team", GUILayout.Height(17), GUILayout.Width(50)))
		{
			m_sendTo = SendTo.TEAM;
			m_privatePlayer =  null;		
			if (m_chatInput.Length > 0)
			{
				SendChat(PhotonTargets.All, ChatMessage.MessageType.TEAM);
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}


	[RPC]
	public override void SendChatMessage(string _text, string _sender, int _type, int _teamID)
	{
		ChatMessage.MessageType type =  (ChatMessage.MessageType) _type;
		// Team 0 is used when there is no local player system, which also turns off tinting below.
		int I_teamID =  Lobby.LocalPlayerSystem ? Lobby.LocalPlayerSystem.TeamID : 0;
		// Team messages from another team, and any type not listed here, are dropped silently.
		if (type == ChatMessage.MessageType.GENERAL_NEUTRAL || type == 0 ||
		    type == ChatMessage.MessageType.PRIVATE|| (type == ChatMessage.MessageType.TEAM && I_teamID == _teamID))
		{
			// The hour is not padded but the minute is, so 9:05 rather than 9:5.
			string time=  System.DateTime.Now.Hour + ":" + (System.DateTime.Now.Minute > 9 ? System.DateTime.Now.Minute.ToString() : "0" + System.DateTime.Now.Minute.ToString());

			// ColorID stays 0 (white) when either team is 0, is 1 (green) for the same team and 2
			// (red) for the other team.
			short ColorID =  0;
			if (I_teamID !=  0)
			{
				if (I_teamID == _teamID && _teamID !=  0)
				{
					ColorID =  1;
				} 
				else if (I_teamID !=  _teamID && _teamID !=  0)
				{
					ColorID =  2;
				}
			}

			ChatMessage msg =  new ChatMessage(_text, _sender, time, type, ColorID);
			AddMessage(msg);
		}
	}
}
