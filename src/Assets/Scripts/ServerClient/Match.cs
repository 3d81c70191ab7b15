using UnityEngine;

/// <summary>
/// A match is a set of information about a game (RoomInfo in PhotonView)
/// </summary>
public class Match {
	public bool IsPrivate;
	public string ServerName;
	public string MapTerrain;
	public int MinRank;
	public int MaxRank;
	public bool LeaversAllowed;
	public int PlayerCount;
	public int MaxPlayers;
	public int ServerPing;
	
	public Match( string _serverName, string _mapTerrain, int _nbPlayer, int _maxPlayers, bool _isPrivate = false, int _minRank = 0, int _maxRank = 6000, bool _leaversAllowed = true, int _ping = 0 ){
		IsPrivate = _isPrivate;
		ServerName = _serverName;
		MapTerrain = _mapTerrain;
		MinRank = _minRank;
		MaxRank = _maxRank;
		LeaversAllowed = _leaversAllowed;
		PlayerCount = _nbPlayer;
		MaxPlayers = _maxPlayers;
		ServerPing = _ping;
	}
}
