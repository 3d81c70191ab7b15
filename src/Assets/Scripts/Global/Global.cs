using UnityEngine;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

// Hub of the game: the singletons register themselves here (Global.X = this in their Awake/Start),
// plus the game-wide state, settings, colours and helpers.
public class Global : Photon.MonoBehaviour
{
	// Lobby: 8 slots (CreateRoom max 8 players, 8 SpawnScript starting positions), first half is team 1
	public const int MAX_PLAYER_TEAM = 4;

	// Rows of the database names in DatabasePHP.DB_NAME
	public enum DataBaseMode
	{
		Offline,	// corsair_db_release on the public server, not the address set in the debugging panel
		Prod,
		Dev,
		DbDev,
		Gen,
	}

	// Row of the per-resolution arrays (ResolutionPositioning: 1, 0.85, 0.667 of the 16:9 layout)
	public enum ScreenRatio
	{
		Ratio16_9,
		Ratio16_10,
		Ratio4_3,
	}

	private const string GAME_PREFS_FILE = "GamePrefs.txt";

	// Hud camera space of AimingArea.ConvertViewPortToHudCameraPos: x in [-720, 720], y in [-405, 405]
	private const float HUD_HALF_WIDTH = 720.0f;
	private const float HUD_HALF_HEIGHT = 405.0f;
	private const float OFF_SCREEN_INDICATOR_MARGIN = 40.0f;

	private static readonly string[] CARRIER_LAYERS = { "Carrier" };
	private static readonly string[] CARRIER_TERRAIN_LAYERS = { "Carrier", "Terrain" };

	#region Singletons
	public static Global use;
	public static ConnectPhotonMaster ConnectMaster;
	public static ExternCall ExternCallManager;
	public static GameStatsManager GameStatsMngr;
	public static ChannelChat GeneralChat;
	public static Hangar HangarMenu;
	public static HUDCamera HudCamera;
	public static LoadingScreen Loading;
	public static LobbySystem Lobby;
	public static PlayerSystem LocalPlayerSystem;
	public static ShipCamera MainCamera;
	public static Map Map;
	public static MessageBoxWindow MessageBox;
	public static TextBoxWindow MessageTextBox;
	public static NGUICursor NGUICursor;
	public static RPCManager RPCManager;
	public static SpawnScript Spawn;
	public static TutorialManager TutorialManager;
	#endregion

	#region Game state
	public static bool GameStarted = false;
	public static bool TutorialMode = false;
	public static bool InitTutorialMode = false;
	public static bool HudEnabled = true;
	public static bool ToggleDebugHealthIndicators = false;
	#endregion

	#region Colours
	public static readonly Color GRAY = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public static readonly Color LIGHT_GREEN = new Color(0.5f, 1.0f, 0.5f, 1.0f);
	public static readonly Color LIGHT_RED = new Color(1.0f, 0.5f, 0.5f, 1.0f);
	public static readonly Color WHITE_GRAY = new Color(0.85f, 0.85f, 0.85f, 1.0f);
	public static readonly Color ORANGE = new Color(1.0f, 0.5f, 0.0f, 1.0f);
	#endregion

	#region Database settings
	public static DataBaseMode CurrentDBMode = DataBaseMode.Prod;
	public static string OnlineDBAccessAddress = "127.0.0.1";
	public static string OnlineBDAccessPort = "8080";
	// Salt of the hashes the PHP server checks (DatabasePHP: Md5Sum(values + SecretKey))
	public static string SecretKey = "CorsairGoDFSecret";
	#endregion

	// Where the off-screen indicators run along, in hud camera space, centred on the radar holder
	public static readonly Rect OffScreenRectangle = new Rect(-HUD_HALF_WIDTH + OFF_SCREEN_INDICATOR_MARGIN,
	                                                          -HUD_HALF_HEIGHT + OFF_SCREEN_INDICATOR_MARGIN,
	                                                          2.0f * (HUD_HALF_WIDTH - OFF_SCREEN_INDICATOR_MARGIN),
	                                                          2.0f * (HUD_HALF_HEIGHT - OFF_SCREEN_INDICATOR_MARGIN));

	private static GameStatusManager m_localGameStatusManager;

	private int m_readyPlayerCount = 0;

	#region Properties
	// The match state of this client: nothing registers it, so it is looked up on the hub, else in the scene
	public static GameStatusManager LocalGameStatusManager
	{
		get
		{
			if (!m_localGameStatusManager && use)
				m_localGameStatusManager = use.GetComponent<GameStatusManager>();

			if (!m_localGameStatusManager)
				m_localGameStatusManager = (GameStatusManager)FindObjectOfType(typeof(GameStatusManager));

			return m_localGameStatusManager;
		}
	}

	public static int CarrierMask
	{
		get { return UnityEngineExtensions.ProcessLayerMask(CARRIER_LAYERS); }
	}

	public static int CarrierTerrainMask
	{
		get { return UnityEngineExtensions.ProcessLayerMask(CARRIER_TERRAIN_LAYERS); }
	}

	// Remember-me file of LoginMenu: lines 'RememberMe "True"', 'UserName "..."', 'Password "..."'
	public static string GamePrefsPath
	{
		get { return Path.Combine(Application.persistentDataPath, GAME_PREFS_FILE); }
	}

	public static ScreenRatio CurrentScreenRatio
	{
		get
		{
			if (Screen.height <= 0)
				return ScreenRatio.Ratio16_9;

			float ratio = (float)Screen.width / Screen.height;

			if (ratio >= (16.0f / 9.0f + 16.0f / 10.0f) * 0.5f)
				return ScreenRatio.Ratio16_9;
			else if (ratio >= (16.0f / 10.0f + 4.0f / 3.0f) * 0.5f)
				return ScreenRatio.Ratio16_10;
			else
				return ScreenRatio.Ratio4_3;
		}
	}
	#endregion

	private void Awake()
	{
		use = this;
		// custom_inputs children are kept by ControlsInput for the whole session
		DontDestroyOnLoad(this);

		InitGamePrefsFile();
	}

	// LoginMenu only rewrites the lines it finds: make the file with its three lines the first time
	private static void InitGamePrefsFile()
	{
		string path = GamePrefsPath;

		try
		{
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllLines(path, new string[] { "RememberMe \"False\"", "UserName \"\"", "Password \"\"" });
			}
		}
		catch (IOException e)
		{
			Debug.LogError(e.Message);
		}
		catch (System.UnauthorizedAccessException e)
		{
			Debug.LogError(e.Message);
		}
	}

	// Every client sends it to the master once its ships, weapons and carriers are initialized (SpawnScript)
	[RPC]
	protected void SendPlayerReady()
	{
		if (PhotonNetwork.isMasterClient)
		{
			++m_readyPlayerCount;

			// RPCManager sends the start to everyone once GameStarted is set on the master
			if (m_readyPlayerCount >= PhotonNetwork.playerList.Length)
				GameStarted = true;
		}
	}

	public static void ResetGameStarted()
	{
		GameStarted = false;

		if (use)
			use.m_readyPlayerCount = 0;

		if (RPCManager)
			RPCManager.ResetGameStarted();
	}

	public static void ConnectToServers()
	{
		if (ConnectMaster)
			ConnectMaster.ConnectToServers();
		else
			Debug.LogError("No ConnectPhotonMaster to connect to the servers");
	}

	public static string ArrayToString(int[] _array)
	{
		StringBuilder result = new StringBuilder();

		for (int i = 0; i < _array.Length; i++)
		{
			if (i > 0)
				result.Append(';');
			result.Append(_array[i]);
		}

		return result.ToString();
	}

	// 'Key "value"' (as LoginMenu writes), else 'Key=value', 'Key:value' or 'Key value'
	public static string ExtractPreferenceValue(string _line)
	{
		if (string.IsNullOrEmpty(_line))
			return string.Empty;

		int firstQuote = _line.IndexOf('"');
		int lastQuote = _line.LastIndexOf('"');

		if (firstQuote >= 0 && lastQuote > firstQuote)
			return _line.Substring(firstQuote + 1, lastQuote - firstQuote - 1);

		int separator = _line.IndexOfAny(new char[] { '=', ':', ' ', '\t' });

		if (separator >= 0)
			return _line.Substring(separator + 1).Trim();

		return string.Empty;
	}

	public static string GetLocalIpAddress()
	{
		try
		{
			IPAddress[] addresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

			for (int i = 0; i < addresses.Length; i++)
			{
				if (addresses[i].AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addresses[i]))
					return addresses[i].ToString();
			}
		}
		catch (SocketException e)
		{
			Debug.LogWarning(e.Message);
		}

		return "127.0.0.1";
	}

	// Lower-case hex MD5 of the UTF-8 bytes
	public static string Md5Sum(string _strToEncrypt)
	{
		byte[] hashBytes;

		using (MD5 md5 = MD5.Create())
		{
			hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(_strToEncrypt));
		}

		StringBuilder hashString = new StringBuilder(hashBytes.Length * 2);

		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString.Append(hashBytes[i].ToString("x2"));
		}

		return hashString.ToString();
	}
}
