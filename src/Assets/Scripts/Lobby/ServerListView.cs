/*
 * Turns semicolon-separated match info strings into rows and draws them each GUI pass as a
 * scrollable table under a header row. Clicking a row selects that server in the ServerBrowser.
 * Clicking the same server again within DoubleClickDelay asks the browser to connect. If the
 * connection succeeds, the ScreenChange shows the lobby and hides the browser's elements. That
 * ScreenChange is set up lazily during Show, and only once a ServerBrowser has been supplied
 * through SetServerBrowser.
 */
using System.Collections.Generic;
using UnityEngine;


public class ServerListView : ListView {


    [System.Serializable]
    public class ServerListViewRow : ListView.ListViewRow
    {
        public Transform[]  Columns;
        public bool         IsPrivate;
        public string       ServerName;
        public string       TerrainName;
        public int          MinRank;
        public int          MaxRank = 10000;
        public bool         AllowLeavers;
        public int          PlayerCount;
        public int          MaxPlayer;
        public int          ServerPing;

        /// <summary>
        /// Requires exactly MatchInfo.COUNT (9) tokens in MatchInfo order, e.g.
        /// "false;Alpha;Desert;0;100;true;3;8;45" gives MinRank 0, MaxRank 100, PlayerCount 3,
        /// MaxPlayer 8 and ServerPing 45. A semicolon inside a name changes the token count, so the
        /// row is rejected and this returns false. Malformed bool or int tokens make Parse throw.
        /// </summary>
        public bool InitRow( string _matchInfoString, int _id )
        {            
            bool success = false;
            string[] matchTokens = _matchInfoString.Split( ';' );

            Debug.Log( _matchInfoString );
            
            if ( matchTokens.Length == (int)MatchInfo.COUNT )
            {
                this.ID             = _id;
                this.IsPrivate      = bool.Parse( matchTokens[ (int)MatchInfo.PRIVATE ] );
                this.ServerName     = matchTokens[ (int)MatchInfo.SERVER_NAME ];
                this.TerrainName    = matchTokens[ (int)MatchInfo.TERRAIN_NAME ];
                this.MinRank        = int.Parse( matchTokens[ (int)MatchInfo.MIN_RANK ] );
                this.MaxRank        = int.Parse( matchTokens[ (int)MatchInfo.MAX_RANK ] );
                this.AllowLeavers   = bool.Parse( matchTokens[ (int)MatchInfo.LEAVER_ALLOWED ] );
                this.PlayerCount    = int.Parse( matchTokens[ (int)MatchInfo.PLAYER_COUNT ] );
                this.MaxPlayer      = int.Parse( matchTokens[ (int)MatchInfo.MAX_PLAYERS ] );
                this.ServerPing     = int.Parse( matchTokens[ (int)MatchInfo.PING ] );
                success = true;
            }
            else
            {
                Debug.LogError("Match info does not correspond. Received "+matchTokens.Length+" value. Need "+(int)MatchInfo.COUNT); 
            }
            return success;
        }

        /// <summary>
        /// Positions of the tokens inside a match info string; COUNT is the number of tokens
        /// required.
        /// </summary>
        public enum  MatchInfo
        {
            PRIVATE = 0,
            SERVER_NAME,
            TERRAIN_NAME,
            MIN_RANK,
            MAX_RANK,
            LEAVER_ALLOWED,
            PLAYER_COUNT,
            MAX_PLAYERS,
            PING,
            
            COUNT
        };

        /// <summary>
        /// Indexes into ColumnsWidth for each drawn column; the order differs from MatchInfo, with
        /// the rank range placed before the terrain.
        /// </summary>
        public enum  ColumnsIndex
        {
            PRIVATE = 0,
            SERVER_NAME,
            RANK_ALLOWED,
            TERRAIN_NAME,
            LEAVERS,
            PLAYER_COUNT,
            PING,
            LAST
        };
    }

    protected List<ServerListViewRow>       m_rowList;
    private ServerBrowser                   m_serverBrowser;
    private ScreenChange                    m_screenChange;
    private bool                            m_screenChangeHasBeenInitialized;
    private bool                            m_showLobbyButtonInitialized;
    /// <summary>
    /// Seconds, compared against differences of Time.time.
    /// </summary>
    public float                            DoubleClickDelay            = 0.4f;
    /// <summary>
    /// Starting at -1 keeps the very first click from counting as a double click, because time + 1
    /// always exceeds 0.4.
    /// </summary>
    private float                           m_doubleClickStartTime      = -1.0f;
    private string                          m_currentGameSelected       = string.Empty;

    public ServerBrowser SetServerBrowser
    {
        set
        {
            m_serverBrowser = value;
        }
    }


    /// <summary>
    /// The list is created here so that AddServerRow, ClearRows and Show always find it.
    /// </summary>
    void Awake ()
    {
        m_rowList = new List<ServerListViewRow>();
        base.Awake();
    }

    void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Retried on every Show until a ServerBrowser is set. It replaces both ScreenChange arrays
    /// with one-element arrays: the lobby is displayed and the browser elements are hidden.
    /// </summary>
    private void InitSwitchScripts()
    {
        if ( ( m_screenChangeHasBeenInitialized == false || m_screenChange == null ) && m_serverBrowser )
        {
            m_screenChange                      = GetComponent<ScreenChange>();
            m_screenChange.DisplayedScreens     = new Transform[1]{ Global.Lobby.LobbyVisual.LobbyElements.transform };
            m_screenChange.HidenScreens         = new Transform[1]{ m_serverBrowser.ServerBrowserElements };

            m_screenChangeHasBeenInitialized = true;
            m_screenChangeHasBeenInitialized = true;
        }        
    }

    public void AddServerRow( RoomInfo _hostData )
    {
    }

    /// <summary>
    /// The row ID equals its position in the list, as long as rows are only appended or cleared.
    /// Rejected strings are dropped without taking an ID.
    /// </summary>
    public void AddServerRow( string _matchInfo )
    {
        ServerListViewRow row = new ServerListViewRow();
        if( row.InitRow( _matchInfo, m_rowList.Count ) )
            m_rowList.Add( row );
    }

    public override void ClearRows()
    {
        m_rowList.Clear();
    }

    /// <summary>
    /// Header buttons only act as labels, because their click results are ignored; ColumnsWidth
    /// must be at least as long as ColumnsName.
    /// </summary>
    protected override void ShowHeaders()
    {
        GUILayout.BeginHorizontal();
        {
            for ( int i = 0; i < ColumnsName.Length; i++ )
            {
                GUILayout.Button( ColumnsName[i], GUILayout.Width( ColumnsWidth[i] ), GUILayout.Height( RowHeight ) );
            }
        }
        GUILayout.EndHorizontal();
    }   

    /// <summary>
    /// Uses GUILayout, so it must run inside an OnGUI pass; the area leaves 200 pixels free at the
    /// bottom of the screen.
    /// </summary>
    public override void Show()
    {
        if (m_screenChangeHasBeenInitialized == false && m_showLobbyButtonInitialized == false)
        {
            InitSwitchScripts();
        }

        GUILayout.BeginArea( new Rect( m_rowStartingPosX, m_rowStartingPosY, m_width, Screen.height - m_rowStartingPosY - 200.0f ) );      
        {
            ShowHeaders();
            m_scrollBarPos = GUILayout.BeginScrollView( m_scrollBarPos, false, true );
            {
                for ( int i = 0; i < m_rowList.Count; i++ )
                {
                    // Stops drawing after 1001 rows and pauses the editor through Debug.Break.
                    if ( i > 1000 )
                    {
                        Debug.LogError( "For index is over 1000" );
                        Debug.Break();
                        break;
                    }                    

                    GUILayout.BeginHorizontal( "box" );
                    {                        
                        GUILayout.Label( m_rowList[i].IsPrivate.ToString(), GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.PRIVATE ] ) );
                        GUILayout.Label( m_rowList[i].ServerName,           GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.SERVER_NAME ] ) );
                        GUILayout.Label( m_rowList[i].MinRank+"-"+m_rowList[i].MaxRank, GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.RANK_ALLOWED ] ) );
                        GUILayout.Label( m_rowList[i].TerrainName,          GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.TERRAIN_NAME ] ) );
                        GUILayout.Label( m_rowList[i].AllowLeavers.ToString(), GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.LEAVERS ] ) );
                        GUILayout.Label( m_rowList[i].PlayerCount+"/"+m_rowList[i].MaxPlayer, GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.PLAYER_COUNT ] ) );
                        GUILayout.Label( m_rowList[i].ServerPing.ToString(),   GUILayout.Width( ColumnsWidth[ (int)ServerListViewRow.ColumnsIndex.PING ] ) );                        
                    }
                    GUILayout.EndHorizontal();                        
                    // An invisible button laid over the rectangle of the row just drawn makes the
                    // whole row clickable.
                    if ( GUI.Button( GUILayoutUtility.GetLastRect(), string.Empty ) )
                    {
                        m_serverBrowser.SelectServerRow( m_rowList[i].ServerName );

                        float time = Time.time;
                        // Example: a click on "Alpha" at t=5.0 stores the name and the time; a
                        // second click on "Alpha" at t=5.3 gives 0.3 < 0.4, so it connects. The
                        // start time is not reset after a connect attempt, so a further quick
                        // click tries again.
                        if ( ( time - m_doubleClickStartTime < DoubleClickDelay ) && ( m_currentGameSelected == m_rowList[i].ServerName ) ) 
                        {
                            // ConnectToGame is called only when the first three checks pass,
                            // because of short-circuit evaluation.
                            if ( m_serverBrowser && m_screenChange && m_screenChangeHasBeenInitialized && m_serverBrowser.ConnectToGame() )
                            {
                                m_screenChange.Activate();
                            }
                        }
                        else
                        {
                            m_currentGameSelected = m_rowList[i].ServerName;
                            m_doubleClickStartTime = time;
                        }
                    }
                    
                }
            }
            GUILayout.EndScrollView();
        }
        GUILayout.EndArea();       
    }
}
