/*
 * Keeps kill, death and assist values for every player slot and replicates them from the Photon
 * master client. UpdateStat changes a value and sets m_statsChanged; on the master, the next
 * Update serialises the whole table with StatsToString and sends it to the other clients through
 * the SyncGameStats RPC, which parses it. Both sides increment m_statVersion, exposed as
 * StatsVersion, on each send or receive. The table is created in Start, reset when a room is
 * created or joined, and re-sent by the master when a player connects.
 */
using UnityEngine;

public class GameStatsManager : Photon.MonoBehaviour 
{
    public enum GameStats : int
    {
        Kills,
        Deaths,
        Assists,
        /// <summary>
        /// Count is the number of stats, not a stat.
        /// </summary>
        Count
    }

    GameStatsPlayer[] m_gameStats;
	int m_statVersion = 0;
    bool m_statsChanged = false;
	
    public GameStatsManager()
    {
    }

    void Awake()
    {
        Global.GameStatsMngr = this;
    }

    void Start()
    {
        // One entry per possible player; player IDs start at 1 and map to index ID - 1.
        m_gameStats = new GameStatsPlayer[Global.ConnectMaster.NbMaxPlayerPerGame];
		
		for(int i = 0; i < m_gameStats.Length; ++i){
			m_gameStats[i] = new GameStatsPlayer();
		}
    }

    void Update()
    {
        if (m_statsChanged && PhotonNetwork.isMasterClient)
        {
            // Changes made in one frame are batched into a single broadcast.
            m_statVersion++;
            m_statsChanged = false;
            photonView.RPC("SyncGameStats", PhotonTargets.Others, StatsToString());
        }
    }

		
	public void UpdateStat( int _playerID, GameStats _stat, float _valueModifier){
		
		try{
			// IDs of 0 or below are ignored. IDs past the table throw inside the try and are only
			// logged.
			if(_playerID > 0){
				int playerIndex = _playerID -1; //shift because index is within range 0..X
				Debug.Log ("Update Stat : " + playerIndex + ";  " + _stat + ";  " + _valueModifier);
				
				float stat = m_gameStats[playerIndex].Stats[(int)_stat];
				
				stat += _valueModifier;
				// Rounds to three decimals, so 1.23456 becomes 1.235.
				stat = Mathf.Round(stat*1000)/1000;
				
				//Apply the value to the playerStat
				m_gameStats[playerIndex].Stats[(int)_stat] = stat;
				m_statsChanged = true;
			}
			
		}catch{
			Debug.LogError("Caught error in UpdateStat : " + _playerID + " ; " + _stat + " ; " + _valueModifier);	
		}
		
	}
	
    string StatsToString()
    {
        string stats = string.Empty;
		for(int i = 0; i < m_gameStats.Length;++i){
			// Each player entry is followed by ";", so the string ends with a trailing ";".
			stats += m_gameStats[i].ToString() + ";";	
		}
        return stats;
    }
    void ParseStats(string _stats)
    {
        // This exits early for a sync that arrives before Start has built the table.
        if (_stats == null || m_gameStats == null)
        {
            return;
        }
        // The trailing ";" produces an empty last element. The loop stops at the shorter of the
        // two lengths, so extra or missing entries are tolerated.
        string[] tabStats = _stats.Split(";".ToCharArray());
        for (int i = 0; i<m_gameStats.Length && i < tabStats.Length; i++)
        {

			m_gameStats[i].Parse( tabStats[i] );
        }
    }

    public void Reset()
    {
		m_statVersion = 0;
		// Setting m_statsChanged makes the master broadcast the zeroed table.
		m_statsChanged = true;
		for(int i = 0; i < m_gameStats.Length; ++i){
			m_gameStats[i].Reset();	
		}
    }

    [RPC]
    protected void SyncGameStats(string _stats)
    {
        ParseStats(_stats);
		m_statVersion++;
    }
	#region Message handling
    void OnCreatedRoom()
    {
        Reset();
    }
    void OnJoinedRoom()
    {
        Reset();
    }
    void OnPhotonPlayerConnected(PhotonPlayer _player)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The master re-sends the full table so a new player receives the current stats.
            m_statsChanged = true;
        }
    }
	#endregion
	
	public float GetStat(int _playerID, GameStats _stat){
		// Unlike UpdateStat, there is no guard here, so an ID outside 1 to the table size throws.
		return m_gameStats[_playerID -1].Stats[(int)_stat];	
	}
	
    public int StatsVersion
    {
        get
        {
			return m_statVersion;
        }
    }
}
