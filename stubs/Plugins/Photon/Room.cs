// Stand-in for RoomInfo and Room of Photon Unity Networking classic (Exit Games); not the real PUN.
using System.Collections.Generic;

public class RoomInfo
{
	protected bool m_visible;
	protected bool m_open;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

	internal RoomInfo(string _name, bool _visible, bool _open, int _maxPlayers)
	{
		name = _name;
		m_visible = _visible;
		m_open = _open;
		maxPlayers = _maxPlayers;
	}

	public string name { get; private set; }
	public int maxPlayers { get; private set; }
	public int playerCount { get { return players.Count; } }
	public bool open { get { return m_open; } }
}

public class Room : RoomInfo
{
	internal Room(string _name, bool _visible, bool _open, int _maxPlayers) : base(_name, _visible, _open, _maxPlayers)
	{
	}

	public new bool visible
	{
		get { return m_visible; }
		// Only stores the flag; PUN's setter also sends the change to the server.
		set { m_visible = value; }
	}
}
