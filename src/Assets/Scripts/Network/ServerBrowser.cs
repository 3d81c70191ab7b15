/*
 * Runs the server browser screen: it requests and lists open matches, tracks the selected one, and
 * joins or creates matches through Global.ConnectMaster once the local hangar holds at least two
 * ships. Awake builds the list view, and OnGUI draws it while the browser elements are active. A
 * join starts a ten-second countdown that OnJoinedRoom cancels, and if the countdown runs out the
 * level is reset to the default.
 */
using UnityEngine;

public class ServerBrowser : MonoBehaviour
{
	public Transform ServerListViewPrefab;
	public JoinGame JoinButton;
	public Transform ServerBrowserElements;
	private int m_serverCount;
	private string m_selectedGame = string.Empty;

	private ServerListView m_serverList;

	public Transform[] ButtonsList; 

	private bool m_serverMenuWasActive = false;
	private CreateGame m_createGameButton;

	/// <summary>
	/// -999 means no join is pending; any other value is the seconds left before giving up.
	/// </summary>
	private float m_timeout = -999f;

	void Awake()
	{
		Global.ExternCallManager.ServerBrowser = this;

		if (ServerListViewPrefab)
		{
			Transform tmpTransform = (Transform)Instantiate(ServerListViewPrefab);
			if (tmpTransform)
			{
				tmpTransform.parent = ServerBrowserElements;
				m_serverList = tmpTransform.GetComponent<ServerListView>();
				m_serverList.name = "ServerList";
				m_serverList.SetServerBrowser = this;
				m_serverList.gameObject.SetActive(false);
			}
			else Debug.LogError("Could not instantiate Server List!");
		}
	}

	void Start()
	{
	}

	void Update()
	{
		JoinButton.isEnabled = (m_selectedGame != null && m_selectedGame != string.Empty);

		if(ServerBrowserElements.gameObject.activeInHierarchy)
		{
			if (PhotonNetwork.connectionState != ConnectionState.Connected)
			{
				Global.Loading.Show(string.Empty);
			}
			else if(Global.Loading.gameObject.activeInHierarchy)
			{
				Global.Loading.Hide();
			}

			// The list is refreshed once each time the browser becomes visible, not every frame.
			// Hiding the browser clears the selection.
			if(!m_serverMenuWasActive)
			{
				m_serverMenuWasActive = true;
				RefreshServerList();
			}
		}
		else if(!ServerBrowserElements.gameObject.activeInHierarchy && m_serverMenuWasActive)
		{
			m_serverMenuWasActive = false;
			m_selectedGame = string.Empty;
			
			if(Global.Loading.gameObject.activeInHierarchy)
			{
				Global.Loading.Hide();
			}
		}

		if(m_timeout > 0f)
		{
			m_timeout -= Time.deltaTime;
		}
		else if(m_timeout > -999f)
		{
			m_timeout = -999f;
			NetworkLoadLevel.ResetToDefaultLevel();
		}
	}


	public void RefreshServerList()
	{	
		m_serverList.ClearRows();
		Global.ExternCallManager.RequestServerList();
	}

	/// <summary>
	/// Rows are separated by '|', and an empty string adds nothing. Existing rows stay, because
	/// only RefreshServerList clears them.
	/// </summary>
	public void UpdateMatchList(string _matchList)
	{
		if(_matchList != string.Empty)
		{
			string[] matchList 		= _matchList.Split ('|');
			
			for (int i = 0; i < matchList.Length; ++i)
			{
				m_serverList.AddServerRow(matchList[i]);
			}
		}
	}

	public void SelectServerRow(string _matchName)
	{
		m_selectedGame = _matchName;
	}

	public bool ConnectToGame()
	{
		bool found = false;

		if(Global.LocalPlayerSystem.NbShipsInHangar >= 2)
		{
			if (Global.ConnectMaster)
			{
				if (m_selectedGame != string.Empty)
				{
					m_timeout = 10f;
					found = Global.ConnectMaster.ConnectToGame(m_selectedGame);
					if(!found)
					{
						m_timeout = -999f;
						Global.MessageBox.Show("The game is not available anymore");
						RefreshServerList();
					}
				}
			}
			else Debug.LogError("Could not reach MasterServer");
		}
		else
		{
			Global.MessageBox.Show("A minimum of 2 ships are required in order to join a match");
		}
		return found;
	}

	public bool CreateGame()
	{
		return CreateGame(PhotonNetwork.player.name + "'s game");
	}


	/// <summary>
	/// Returns true whenever ConnectMaster exists, even when the name was already taken.
	/// m_createGameButton must already be set through CreateGameName before a creation succeeds.
	/// </summary>
	public bool CreateGame(string _name)
	{
		bool found = false;
		if(Global.LocalPlayerSystem.NbShipsInHangar >= 2)
		{
			if (Global.ConnectMaster)
			{
				found = true;
				if(!Global.ConnectMaster.CreateGame(_name))
					Global.MessageBox.Show("A game with the specified name already exists.");
				else
				{
					m_createGameButton.SwitchScreen();
				}
			}
			else Debug.LogError("Could not reach MasterServer");
		}
		else
		{
			Global.MessageBox.Show("A minimum of 2 ships are required in order to join a match");
		}
		return found;
	}

	/// <summary>
	/// Starts the named-create flow: the text box reports back to this object, and
	/// OnMessageTextBoxReturn then passes the entered name to CreateGame.
	/// </summary>
	public void CreateGameName(CreateGame _createGameButton)
	{
		m_createGameButton = _createGameButton;
		Global.MessageTextBox.EventReceiver = gameObject;
		Global.MessageTextBox.Show(PhotonNetwork.player.name + "'s game");
	}

	public void OnMessageTextBoxReturn(string _message)
	{
		CreateGame(_message);
	}




	void OnGUI()
	{
		if(ServerBrowserElements.gameObject.activeInHierarchy)
		{
			m_serverList.Show();
		}
	}

	/// <summary>
	/// Called on the client when you have successfully joined a room.
	/// </summary>
	/// <remarks>
	/// If you called OpCreateRoom, this will be called in the Room Server too.
	/// </remarks>
	void OnJoinedRoom()
	{
		m_timeout = -999f;
	}

}
