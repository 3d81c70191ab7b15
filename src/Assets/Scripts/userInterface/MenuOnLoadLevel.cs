/*
 * Survives scene changes. Whenever a scene whose name contains Menus loads, it finds the menu
 * panels by name and hides them, then opens one: the lobby when the game state is LOBBY, the
 * server browser with the top bar once the player has logged in, or the login screen otherwise.
 */
using UnityEngine;

public class MenuOnLoadLevel : MonoBehaviour {
	
	public Transform Login;
	public Transform ServerBrowserMenu;
	public Transform TopBar;
	public Transform MainMenu;

    private LobbyMenu m_lobbyMenu;

    private PlayerSystem m_offlinePlayer;
	
	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(this);
	}
	
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnLevelWasLoaded(int level) 
	{

        if(Application.loadedLevelName.Contains("Menus")) 
            MainMenu = GameObject.Find("Panel - MainMenu").transform;


		if(Application.loadedLevelName.Contains("Menus")) 
		{
			// GameObject.Find returns null when no active object has that name, so the login panel
			// is treated as optional here and below.
			if(GameObject.Find("LoginElements"))
				Login = GameObject.Find("LoginElements").transform;

			ServerBrowserMenu = GameObject.Find("ServerBrowserElement").transform;
			TopBar = GameObject.Find("Panel - Top").transform;
			
			if(Login)
				Login.gameObject.SetActive(false);
			
			ServerBrowserMenu.gameObject.SetActive(false);
			TopBar.gameObject.SetActive(false);

			m_offlinePlayer = Global.LocalPlayerSystem;

            if(Global.LocalGameStatusManager.GameState == GameStatusManager.GameStates.LOBBY)
            {
                m_lobbyMenu = (LobbyMenu) FindObjectOfType(typeof(LobbyMenu));
                m_lobbyMenu.LobbyElements.gameObject.SetActive(true);

                Global.Lobby.PlacePlayersBackIntoSlots();
                
                // Clearing IsLoading keeps LobbyMenu from showing the loading overlay and lets its
                // chat draw right away.
                m_lobbyMenu.IsLoading = false;

                if(Login)
                    Login.gameObject.SetActive(false);

                TopBar.gameObject.SetActive(true);

            }
            else if (m_offlinePlayer && !m_offlinePlayer.FirstLoading)
			{
				TopBar.gameObject.SetActive(true);
				ServerBrowserMenu.gameObject.SetActive(true);

                if(Global.LocalGameStatusManager.KickedFromHostLeaved)
                {
                    // HOST HAS LEAVE THE LOBBY
                    Global.MessageBox.Show("Host has left the match.");
                    // The flag is cleared after the notice, so the notice appears once per host
                    // departure.
                    Global.LocalGameStatusManager.KickedFromHostLeaved = false;
                }

                if(Login)
                    Login.gameObject.SetActive(false);
			}
			else
			{
				if(Login)
					Login.gameObject.SetActive(true);
			}
		}
	}
}
