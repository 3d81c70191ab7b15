// Stand-in for Unity 4's legacy networking (Network, NetworkView...): reaches no server, stays disconnected; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected = 0, Client = 2 }
	public enum NetworkConnectionError { NoError = 0 }
	public enum NetworkDisconnection { LostConnection = 20 }
	public enum RPCMode { Server = 0 }

	public struct NetworkPlayer
	{
		readonly int m_index;
		internal NetworkPlayer(int _index) { m_index = _index; }
		public override string ToString() { return m_index.ToString(); }
	}

	public static class Network
	{
		// host: the last Connect call (address, port).
		public static string lastConnectAddress { get; private set; }
		public static int lastConnectPort { get; private set; }

		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
		// Not connected: no player index is assigned.
		public static NetworkPlayer player { get { return new NetworkPlayer(-1); } }

		// The attempt is started as in Unity (NoError); no server ever answers, so the peer stays Disconnected.
		public static NetworkConnectionError Connect(string _ip, int _port)
		{
			lastConnectAddress = _ip;
			lastConnectPort = _port;
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int _timeout = 200) { }

		internal static void Reset()
		{
			lastConnectAddress = null;
			lastConnectPort = 0;
		}
	}

	public class NetworkView : Behaviour
	{
		public struct SentRPC
		{
			public string name;
			public RPCMode mode;
			public object[] args;
		}

		List<SentRPC> m_sent;
		int m_owner;

		// host: every RPC the game sent through this view (nobody receives them); a copied view starts with none.
		public List<SentRPC> sentRPCs { get { if (m_owner != GetInstanceID()) { m_sent = new List<SentRPC>(); m_owner = GetInstanceID(); } return m_sent; } }

		public void RPC(string _name, RPCMode _mode, params object[] _args) { sentRPCs.Add(new SentRPC { name = _name, mode = _mode, args = _args }); }
	}
}
