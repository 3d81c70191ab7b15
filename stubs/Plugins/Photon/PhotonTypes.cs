// Stand-in for the small types of Photon Unity Networking classic (Exit Games): targets, states, settings, peer; not the real PUN.
public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

// data only: connecting opens no socket
public class ServerSettings
{
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 5055;
}

public class NetworkingPeer : ExitGames.Client.Photon.PhotonPeer
{
}

namespace ExitGames.Client.Photon
{
	public class PhotonPeer
	{
		public int WarningSize { get; set; } = 100;
	}

	// Photon's Hashtable: a missing key reads as null
	public class Hashtable : System.Collections.Generic.Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}
	}
}
