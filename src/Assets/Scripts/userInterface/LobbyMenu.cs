/*
 * Drives the lobby panel. In Awake it links the launch button and the LobbySlot children to the
 * shared lobby system, then hides the panel. While the panel is visible, Update keeps the loading
 * overlay up until the room is joined (unless Photon is offline), shows Ready to non-master
 * clients and Launch to the master client, and expires timed messages. OnJoinedRoom ends the
 * loading state, which lets OnGUI draw the chat, and ResetLobbyMenu restores that state for the
 * next visit. Photon player join and leave events are posted into the chat as neutral messages.
 */
using UnityEngine;


public class LobbyMenu : MonoBehaviour
{
    private const float SHOW_MESSAGE_TIME = 3.0f;
    public GameObject LobbyElements;
    public LaunchGame LaunchButton;
    public Ready ReadyButton;
    public UIButton LogOffButton;
    public UILabel MessageOutput;
    
    private LobbySystem m_lobbySystem;
    private LobbyChat m_lobbyChat;
    
    private bool m_showMessage = false;
    private float m_showMessageTimer = 0.0f;

    private bool m_lobbyWasActive = false;

    private bool m_loading = true;
    
    private void Awake()
    {
        m_lobbySystem = Global.Lobby;
        LaunchButton.GameLobby = m_lobbySystem;
        
        m_lobbyChat = GetComponentInChildren<LobbyChat>();

        InitLobbySlots();

        LobbyElements.SetActive(false);
    }
    
    private void Start()
    {
        MessageOutput.gameObject.SetActive(false);
    }

    private void InitLobbySlots()
    {
        LobbySlot[] slots = GetComponentsInChildren<LobbySlot>();

        m_lobbySystem.InitLobbySlots(slots);
    }
    
    private void Update()
    {
        if (LobbyElements.gameObject.activeInHierarchy)
        {
            if(!m_lobbyWasActive)
            {
                m_lobbyWasActive = true;
            }

            // The overlay is shown again on any frame it is missing while loading, until
            // OnJoinedRoom clears m_loading and hides it.
            if (!Global.ConnectMaster.IsPhotonOffline && m_loading && !Global.Loading.gameObject.activeInHierarchy)
                Global.Loading.Show();
            
            if (PhotonNetwork.isNonMasterClientInRoom)
            {
                ReadyButton.gameObject.SetActive(true);
                LaunchButton.gameObject.SetActive(false);
            }
            else
            {
                ReadyButton.gameObject.SetActive(false);

                LaunchButton.gameObject.SetActive(true);
            }
            
            if (m_showMessage) UpdateMessage();
        }
        else if (m_lobbyWasActive)
        {
            // Zeroing the timer makes a message left showing when the lobby closed disappear on
            // the first frame the lobby is visible again.
            m_lobbyWasActive = false;
            m_showMessageTimer = 0;
        }
    }
    
    private void UpdateMessage()
    {
        m_showMessageTimer -= Time.deltaTime;
        
        // Example: with SHOW_MESSAGE_TIME at 3 and frames of about 0.0167 s at 60 fps, the message
        // hides after about 180 visible frames.
        if (m_showMessageTimer <= 0)
        {
            MessageOutput.gameObject.SetActive(false);
            m_showMessage = false;
        }
    }
    
    public void ResetLobbyMenu()
    {
        ReadyButton.ChangeReadiness(false);
        m_lobbyChat.ClearMessages();
        // Setting loading again makes Update show the overlay, and OnGUI stops calling
        // m_lobbyChat.Show until the next OnJoinedRoom.
        m_loading = true;
    }

    public void ShowMessage(string _message, Color _color)
    {
        MessageOutput.color = _color;
        MessageOutput.gameObject.SetActive(true);
        
        m_showMessage = true;
        MessageOutput.text = _message;
        m_showMessageTimer = SHOW_MESSAGE_TIME;
    }

    private void OnGUI()
    {
        if(!m_loading && LobbyElements.activeInHierarchy)
            m_lobbyChat.Show();
    }
    
    private void OnJoinedRoom()
    {
        m_loading = false;
        Global.Loading.Hide();
    }
    
    private void OnPhotonPlayerConnected(PhotonPlayer _player)
    {
        Debug.Log(_player);
        string playerConnectedMessage =_player + " has connected.";

        m_lobbyChat.SendChatMessage(playerConnectedMessage, _player.name, (int)ChatMessage.MessageType.GENERAL_NEUTRAL, 0);
        Debug.Log(playerConnectedMessage);
    }
    
    private void OnPhotonPlayerDisconnected(PhotonPlayer _player)
    {
        string playerDisconnectedMessage = _player + " has disconnected.";

        m_lobbyChat.SendChatMessage(playerDisconnectedMessage, _player.name, (int)ChatMessage.MessageType.GENERAL_NEUTRAL, 0);
        Debug.Log(playerDisconnectedMessage);
    }
    
    private void OnToggleReady()
    {
        // Only non-master clients toggle readiness. The checks run in order: slot chosen, both
        // ship indices other than -1, then ships valid. The first failure shows its warning
        // through the lobby system.
        if (!PhotonNetwork.isMasterClient && m_lobbySystem && m_lobbySystem.LocalPlayerSystem)
        {
            if (m_lobbySystem.LocalPlayerSystem.LobbySlot != -1)
            {
                if (Global.LocalPlayerSystem.ChosenShipsIndex[0] != -1 && Global.LocalPlayerSystem.ChosenShipsIndex[1] != -1)
                {
                    if (Global.LocalPlayerSystem.ValidShip())
                    {
                        bool changeReady = !m_lobbySystem.LocalPlayerSystem.IsReady;
                        // The local lobby state, the master client (via RPC) and the button all
                        // receive the same new readiness value.
                        m_lobbySystem.ReadyLocalPlayer(m_lobbySystem.LocalPlayerSystem.LobbySlot, changeReady);
                        m_lobbySystem.photonView.RPC("SetPlayerReady",PhotonTargets.MasterClient, m_lobbySystem.LocalPlayerSystem.TheOwner, changeReady);
                        ReadyButton.ChangeReadiness(changeReady);
                    }
                    else
                    {
                        m_lobbySystem.ShowMessage("One of your ships is not completed", Color.yellow);
                    }
                }
                else
                {
                    m_lobbySystem.ShowMessage("Select 2 ships before.", Color.yellow);
                }
            }
            else
            {
                m_lobbySystem.ShowMessage("You should choose a lobby slot before being ready", Color.yellow);
            }
        }
    }
    
    public void SetLobbyChat(LobbyChat _chat)
    {
        m_lobbyChat = _chat;
    }

    public void SendChatMessage(string _message, string _sender, int _type, int _teamID)
    {
        m_lobbyChat.SendChatMessage(_message, _sender, _type, 0);
    }
    

    public bool IsLoading
    {
        get 
        {
           return m_loading;
        }
        set
        {
            m_loading = value;
        }
    }   
}
