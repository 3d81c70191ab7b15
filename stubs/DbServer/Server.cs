// Stand-in for the game's PHP database server (the *_interface.php and part-generation tool scripts DatabasePHP calls); not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace DbServer;

public sealed class Server : IDisposable
{
	public const string DefaultSecretKey = "CorsairGoDFSecret"; // the game's Global.SecretKey
	const string TOOL_FOLDER = "corsair_partGeneration_tool";
	// playerships part columns and the part type each slot takes, in Part.PartTypeIDs order
	static readonly string[] SLOTS = { "hull", "cockpit", "wings", "thrusters", "powerCore", "shieldGenerator", "mainComputer", "weaponControlUnit", "speciesPart", "addOn", "mainWeapon", "wingWeapon1", "wingWeapon2" };
	static readonly string[] SLOT_TYPES = { "HULL", "COCKPIT", "WINGS", "THRUSTERS", "POWER_CORE", "SHIELD_GENERATOR", "MAIN_COMPUTER", "WEAPON_CONTROL_UNIT", "DEVICE", "ADD_ON", "MAIN_WEAPON", "WING_WEAPON", "WING_WEAPON" };
	static readonly string[] PART_TYPES = { "HULL", "COCKPIT", "WINGS", "THRUSTERS", "MAIN_WEAPON", "WING_WEAPON", "POWER_CORE", "SHIELD_GENERATOR", "MAIN_COMPUTER", "WEAPON_CONTROL_UNIT", "DEVICE", "ADD_ON", "CARRIER_TURRET" };
	const int DRONES_USER = 1, PART_FIELDS = 12, STAT_FIELDS = 44, NB_MARKS = 4;
	static readonly CultureInfo INV = CultureInfo.InvariantCulture;
	static readonly string SCRIPT = new StreamReader(typeof(Server).Assembly.GetManifestResourceStream("Corsair_SQLite.sql")).ReadToEnd();

	readonly HttpListener m_listener = new HttpListener();
	readonly Dictionary<string, SqliteConnection> m_databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
	readonly Thread m_thread;

	public int Port { get; }
	public string SecretKey { get; }

	class Fail : Exception { public Fail(string _message) : base(_message) { } }

	Server(int _port, string _secretKey)
	{
		Port = _port;
		SecretKey = _secretKey;
		m_listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
		m_listener.Start();
		m_thread = new Thread(Loop) { IsBackground = true, Name = "DbServer" };
		m_thread.Start();
	}

	public static Server Start(int _port = 0, string _secretKey = DefaultSecretKey)
	{
		if (_port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		return new Server(_port, _secretKey);
	}

	public void Stop()
	{
		if (!m_listener.IsListening) return;
		m_listener.Stop();
		m_listener.Close();
		m_thread.Join();
		foreach (SqliteConnection db in m_databases.Values) db.Dispose();
		m_databases.Clear();
	}

	public void Dispose() { Stop(); }

	public static string Md5(string _text) { return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(_text))); }

	void Loop()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = m_listener.GetContext(); }
			catch (Exception) { return; }
			string answer;
			try { answer = Answer(context.Request.Url.AbsolutePath, ReadForm(context.Request)); }
			catch (Exception ex) { answer = "Error: " + ex.Message; }
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	// Form fields of a WWWForm post (url-encoded or multipart) plus the query string
	static Dictionary<string, string> ReadForm(HttpListenerRequest _request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		void AddEncoded(string _text)
		{
			foreach (string pair in _text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				form[WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq])] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair[(eq + 1)..]);
			}
		}
		AddEncoded(_request.Url.Query.TrimStart('?'));
		if (!_request.HasEntityBody) return form;
		string body = new StreamReader(_request.InputStream, Encoding.UTF8).ReadToEnd();
		Match boundary = Regex.Match(_request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
		if (!boundary.Success)
		{
			AddEncoded(body);
			return form;
		}
		foreach (string section in body.Split("--" + boundary.Groups[1].Value))
		{
			int headerEnd = section.IndexOf("\r\n\r\n");
			Match name = Regex.Match(headerEnd < 0 ? string.Empty : section[..headerEnd], "name=\"([^\"]*)\"");
			if (!name.Success) continue;
			string value = section[(headerEnd + 4)..];
			form[name.Groups[1].Value] = value.EndsWith("\r\n") ? value[..^2] : value;
		}
		return form;
	}

	// path = /<database>/<script>.php or /corsair_partGeneration_tool/<script>.php (database in the "db" field)
	string Answer(string _path, Dictionary<string, string> _form)
	{
		string[] segments = _path.Trim('/').Split('/');
		if (segments.Length != 2) throw new Fail("no such script " + _path);
		bool tool = segments[0].Equals(TOOL_FOLDER, StringComparison.OrdinalIgnoreCase);
		SqliteConnection db = Database(tool ? Field(_form, "db").Trim('/') : segments[0]);
		string script = segments[1].ToLowerInvariant();
		Exec(db, "BEGIN");
		try
		{
			string answer = tool ? Tool(db, script, _form) : Game(db, script, _form);
			Exec(db, "COMMIT");
			return answer;
		}
		catch (Exception)
		{
			Exec(db, "ROLLBACK");
			throw;
		}
	}

	SqliteConnection Database(string _name)
	{
		if (!Regex.IsMatch(_name, "^[A-Za-z0-9_]+$")) throw new Fail("no database " + _name);
		if (!m_databases.TryGetValue(_name, out SqliteConnection db))
		{
			db = new SqliteConnection("Data Source=:memory:");
			db.Open();
			Exec(db, SCRIPT);
			m_databases[_name] = db;
		}
		return db;
	}

	string Game(SqliteConnection _db, string _script, Dictionary<string, string> _f)
	{
		switch (_script)
		{
			case "userlogin_interface.php": return LogIn(_db, Field(_f, "userName"), Field(_f, "password"));
			case "usersignup_interface.php": return SignUp(_db, _f);
			case "getallpartstats_interface.php":
				string stats = Rows(_db, "SELECT `part`.*, `stats`.*, `unlockedparts`.`boughtMarks`, `unlockedparts`.`masteryPoints` FROM `stats` " +
					"JOIN `part` ON `part`.`shopID` = `stats`.`FK_partID` LEFT JOIN `unlockedparts` ON `unlockedparts`.`FK_partID` = `part`.`shopID` " +
					"AND `unlockedparts`.`FK_userID` = $0 ORDER BY `stats`.`FK_partID`, `stats`.`Mark`", ":", "|", Int(_f, "userID"));
				return stats.Length > 0 ? stats : throw new Fail("no part stats");
			case "getplayerships_interface.php": return PlayerShips(_db, User(_db, Int(_f, "userID")));
			case "getunlockedparts_interface.php":
				int user = User(_db, Int(_f, "userID"));
				return string.Join("|", Enumerable.Range(1, 4).Select(specie => Rows(_db, "SELECT `part`.`partType`, `part`.`shopID` FROM `part` JOIN `unlockedparts` " +
					"ON `unlockedparts`.`FK_partID` = `part`.`shopID` WHERE `unlockedparts`.`FK_userID` = $0 AND `speciesCompatibility` LIKE $1 " +
					"ORDER BY `part`.`partType`, `part`.`shopID`", ";", ":", user, "%" + specie + "%")));
			case "updateuserprefs_interface.php":
				CheckHash(_f, Field(_f, "userID") + Field(_f, "mouseSensX"));
				string controller = Field(_f, "controllerType");
				if (!Regex.IsMatch(controller, "^[A-Z_]+$")) throw new Fail("bad controller type " + controller);
				Exec(_db, "UPDATE `user_preferences` SET `mouseSensitivityX` = $1, `mouseSensitivityY` = $2, `invertMouse` = $3, `mouseStick` = $4, " +
					"`controllerType` = $5 WHERE `FK_userID` = $0", User(_db, Int(_f, "userID")), Float(Field(_f, "mouseSensX")), Float(Field(_f, "mouseSensY")),
					Int(_f, "invertMouse") == 1 ? 1 : 0, Int(_f, "mouseStick") == 1 ? 1 : 0, controller);
				return "done";
			case "updatestattracking_interface.php":
				CheckHash(_f, Field(_f, "userID") + Field(_f, "winState"));
				// WinStates: 0 win, 1 loss, 2 draw; credits as StatsManager.LocalProcessStats adds them
				int winState = Int(_f, "winState");
				string column = winState == 1 ? "nbLoss" : winState == 2 ? "nbDraw" : "nbWin";
				Exec(_db, "UPDATE `user_statstracking` SET `" + column + "` = `" + column + "` + 1, `credits` = `credits` + $1 WHERE `FK_userID` = $0",
					User(_db, Int(_f, "userID")), winState == 1 ? 50 : winState == 2 ? 80 : 100);
				return "done";
			case "addxp_interface.php": return AddXp(_db, _f);
			case "buypart_interface.php": return BuyPart(_db, _f);
			case "updateplayerships_interface.php": return UpdatePlayerShips(_db, _f);
			case "addplayership_interface.php": return AddPlayerShip(_db, _f);
			case "deleteplayership_interface.php":
				CheckHash(_f, Field(_f, "userID") + Field(_f, "shipID"));
				if (Exec(_db, "DELETE FROM `playerships` WHERE `FK_userID` = $0 AND `shipID` = $1", User(_db, Int(_f, "userID")), Int(_f, "shipID")) == 0)
					throw new Fail("no ship " + Field(_f, "shipID"));
				return "done";
		}
		throw new Fail("no such script " + _script);
	}

	string LogIn(SqliteConnection _db, string _userName, string _password)
	{
		object stored = Scalar(_db, "SELECT `password` FROM `users` WHERE `userName` = $0", _userName);
		if (stored == null) throw new Fail("no user named " + _userName);
		if (!Md5(_password).Equals((string)stored, StringComparison.OrdinalIgnoreCase)) return "Error: invalid password";
		return "logged:" + Rows(_db, "SELECT `users`.`userID`, `mouseSensitivityX`, `mouseSensitivityY`, `invertMouse`, `mouseStick`, `controllerType`, " +
			"`user_statstracking`.* FROM `users` JOIN `user_preferences` ON `user_preferences`.`FK_userID` = `users`.`userID` " +
			"JOIN `user_statstracking` ON `user_statstracking`.`FK_userID` = `users`.`userID` WHERE `userName` = $0", ";", "", _userName);
	}

	// New account: starter parts (rank 1) with Mk1 bought, the parts they open, the default ships (the drones' designs)
	string SignUp(SqliteConnection _db, Dictionary<string, string> _f)
	{
		string name = Field(_f, "userName"), email = Field(_f, "email"), password = Field(_f, "password");
		CheckHash(_f, name + email);
		if (!Regex.IsMatch(name, "^[A-Za-z0-9_]{3,16}$")) throw new Fail("user name must be 3 to 16 letters, digits or _");
		if (password.Length == 0) throw new Fail("empty password");
		if (!Regex.IsMatch(email, @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$", RegexOptions.IgnoreCase)) throw new Fail("bad email " + email);
		if (Scalar(_db, "SELECT 1 FROM `users` WHERE `userName` = $0", name) != null) throw new Fail("user name " + name + " is taken");
		if (Scalar(_db, "SELECT 1 FROM `users` WHERE `email` = $0", email) != null) throw new Fail("email " + email + " is taken");
		Exec(_db, "INSERT INTO `users` (`userName`, `password`, `lastName`, `firstName`, `email`) VALUES ($0, $1, $2, $3, $4)",
			name, Md5(password), Field(_f, "lastName"), Field(_f, "firstName"), email);
		long user = (long)Scalar(_db, "SELECT last_insert_rowid()");
		Exec(_db, "INSERT INTO `user_preferences` (`FK_userID`) VALUES ($0)", user);
		int starters = Exec(_db, "INSERT INTO `unlockedparts` SELECT $0, `shopID`, 'true;false;false;false', 0 FROM `part` WHERE `partRank` = 1 AND `partType` <> 'CARRIER_TURRET'", user);
		Unlock(_db, user);
		Exec(_db, "INSERT INTO `user_statstracking` (`FK_userID`, `credits`, `pilotRank`) VALUES ($0, 1000, $1)", user, starters);
		Exec(_db, "INSERT INTO `playerships` SELECT $0, `shipID`, `shipName`, `shipSpecie`, " + string.Join(", ", SLOTS.Select(s => "`FK_" + s + "ID`, `" + s + "Mark`")) +
			" FROM `playerships` WHERE `FK_userID` = $1", user, DRONES_USER);
		return "done";
	}

	// Ships as DatabaseSQLite.RequestShipParts writes them: shipID:name:specie:id,mark;...|...
	static string PlayerShips(SqliteConnection _db, int _user)
	{
		return Rows(_db, "SELECT `shipID`, `shipName`, `shipSpecie`, " + string.Join(" || ';' || ", SLOTS.Select(s => "IFNULL(`FK_" + s + "ID`, 0) || ',' || `" + s + "Mark`")) +
			" FROM `playerships` WHERE `FK_userID` = $0 ORDER BY `shipID`", ":", "|", _user);
	}

	// XP goes in equal shares to the distinct parts of the last used ships; the answer is the number of parts
	string AddXp(SqliteConnection _db, Dictionary<string, string> _f)
	{
		CheckHash(_f, Field(_f, "userID") + Field(_f, "xpAmount"));
		int user = User(_db, Int(_f, "userID")), xp = Int(_f, "xpAmount");
		string columns = string.Join(", ", SLOTS.Select(s => "`FK_" + s + "ID`"));
		List<long> parts = Column(_db, "SELECT " + columns + " FROM `playerships` JOIN `user_statstracking` ON `user_statstracking`.`FK_userID` = `playerships`.`FK_userID` " +
			"WHERE `playerships`.`FK_userID` = $0 AND `shipID` IN (`lastUsedShip1`, `lastUsedShip2`)", user);
		if (parts.Count == 0)
			parts = Column(_db, "SELECT " + columns + " FROM `playerships` WHERE `FK_userID` = $0 ORDER BY `shipID` LIMIT 2", user);
		parts = parts.Where(id => id > 0).Distinct().ToList();
		foreach (long part in parts)
			Exec(_db, "UPDATE `unlockedparts` SET `masteryPoints` = `masteryPoints` + $2 WHERE `FK_userID` = $0 AND `FK_partID` = $1", user, part, xp / parts.Count);
		return "done:successfull:" + parts.Count;
	}

	// Answer done:successfull: then the parts the purchase unlocked, each followed by ';' (or none;)
	string BuyPart(SqliteConnection _db, Dictionary<string, string> _f)
	{
		CheckHash(_f, Field(_f, "userID") + Field(_f, "partID"));
		int user = User(_db, Int(_f, "userID")), part = Int(_f, "partID"), mark = Int(_f, "partMark");
		if (mark < 0 || mark >= NB_MARKS) throw new Fail("no mark index " + mark);
		string[] info = Row(_db, "SELECT `partType`, `reqMk" + (mark + 1) + "`, `reqParts` FROM `part` WHERE `shopID` = $0", part) ?? throw new Fail("no part " + part);
		if (info[0] == "CARRIER_TURRET") throw new Fail("part " + part + " is not for sale");
		string[] owned = Row(_db, "SELECT `boughtMarks`, `masteryPoints` FROM `unlockedparts` WHERE `FK_userID` = $0 AND `FK_partID` = $1", user, part)
			?? throw new Fail("part " + part + " is locked");
		string[] bought = owned[0].Split(';');
		if (bought[mark] == "true") throw new Fail("mark " + (mark + 1) + " of part " + part + " is already bought");
		string[] requirement = info[1].Split(';');
		if (long.Parse(owned[1]) < long.Parse(requirement[0])) throw new Fail("not enough mastery points");
		if (!RequiredPartsAvailable(_db, user, info[2])) throw new Fail("required parts missing");
		long price = long.Parse(requirement[1]);
		if ((long)Scalar(_db, "SELECT `credits` FROM `user_statstracking` WHERE `FK_userID` = $0", user) < price) throw new Fail("not enough credits");
		bought[mark] = "true";
		Exec(_db, "UPDATE `unlockedparts` SET `boughtMarks` = $2 WHERE `FK_userID` = $0 AND `FK_partID` = $1", user, part, string.Join(";", bought));
		Exec(_db, "UPDATE `user_statstracking` SET `credits` = `credits` - $1, `pilotRank` = `pilotRank` + $2 WHERE `FK_userID` = $0", user, price, mark + 1);
		List<long> unlocked = Unlock(_db, user);
		return "done:successfull:" + (unlocked.Count > 0 ? string.Concat(unlocked.Select(id => id + ";")) : "none;");
	}

	// Unlocks (no mark bought) every locked part whose required parts all have a bought mark
	static List<long> Unlock(SqliteConnection _db, long _user)
	{
		List<long> unlocked = new List<long>();
		string locked = Rows(_db, "SELECT `shopID`, `reqParts` FROM `part` WHERE `reqParts` <> '' AND `partType` <> 'CARRIER_TURRET' " +
			"AND `shopID` NOT IN (SELECT `FK_partID` FROM `unlockedparts` WHERE `FK_userID` = $0)", ":", "|", _user);
		foreach (string[] part in locked.Split('|', StringSplitOptions.RemoveEmptyEntries).Select(row => row.Split(':')))
		{
			if (!RequiredPartsAvailable(_db, _user, part[1])) continue;
			Exec(_db, "INSERT INTO `unlockedparts` VALUES ($0, $1, 'false;false;false;false', 0)", _user, long.Parse(part[0]));
			unlocked.Add(long.Parse(part[0]));
		}
		return unlocked;
	}

	static bool RequiredPartsAvailable(SqliteConnection _db, long _user, string _requiredParts)
	{
		return _requiredParts.Split(';', StringSplitOptions.RemoveEmptyEntries).All(id => Scalar(_db, "SELECT 1 FROM `unlockedparts` WHERE `FK_userID` = $0 " +
			"AND `FK_partID` = $1 AND `boughtMarks` LIKE '%true%'", _user, long.Parse(id)) != null);
	}

	// allPlayerShips = userID|shipID:name:specie:id;id;...:mark;mark;...|... (id -1 = unchanged, 0 = empty slot)
	string UpdatePlayerShips(SqliteConnection _db, Dictionary<string, string> _f)
	{
		string all = Field(_f, "allPlayerShips");
		string[] ships = all.Split('|');
		CheckHash(_f, ships[0] + all[..Math.Min(5, all.Length)]);
		int user = User(_db, int.Parse(ships[0]));
		for (int i = 1; i < ships.Length; ++i)
		{
			string[] ship = ships[i].Split(':');
			if (ship.Length != 5) throw new Fail("bad ship " + ships[i]);
			int shipID = int.Parse(ship[0]);
			if (Scalar(_db, "SELECT 1 FROM `playerships` WHERE `FK_userID` = $0 AND `shipID` = $1", user, shipID) == null) throw new Fail("no ship " + shipID);
			List<object> values = new List<object> { user, shipID, ShipName(ship[1]), Specie(ship[2]) };
			string set = "`shipName` = $2, `shipSpecie` = $3";
			string[] ids = ship[3].Split(';'), marks = ship[4].Split(';');
			for (int j = 0; j < SLOTS.Length; ++j)
			{
				int id = int.Parse(ids[j]);
				if (id == -1) continue;
				set += ", `FK_" + SLOTS[j] + "ID` = $" + values.Count + ", `" + SLOTS[j] + "Mark` = $" + (values.Count + 1);
				values.Add(id == 0 ? null : id);
				values.Add(id == 0 ? 1 : Owned(_db, user, j, id, int.Parse(marks[j])));
			}
			Exec(_db, "UPDATE `playerships` SET " + set + " WHERE `FK_userID` = $0 AND `shipID` = $1", values.ToArray());
		}
		return "done";
	}

	string AddPlayerShip(SqliteConnection _db, Dictionary<string, string> _f)
	{
		CheckHash(_f, Field(_f, "userID") + Field(_f, "shipID"));
		int user = User(_db, Int(_f, "userID")), shipID = Int(_f, "shipID");
		if (Scalar(_db, "SELECT 1 FROM `playerships` WHERE `FK_userID` = $0 AND `shipID` = $1", user, shipID) != null) throw new Fail("ship " + shipID + " exists");
		if ((long)Scalar(_db, "SELECT COUNT(*) FROM `playerships` WHERE `FK_userID` = $0", user) >=
			(long)Scalar(_db, "SELECT `maxShip` FROM `user_statstracking` WHERE `FK_userID` = $0", user)) throw new Fail("the hangar is full");
		string[] ids = Field(_f, "shipPartsID").Split(';'), marks = Field(_f, "shipPartsMark").Split(';');
		if (ids.Length != SLOTS.Length || marks.Length != SLOTS.Length) throw new Fail("a ship has " + SLOTS.Length + " parts");
		List<object> values = new List<object> { user, shipID, ShipName(Field(_f, "shipName")), Specie(Field(_f, "shipSpecie")) };
		for (int j = 0; j < SLOTS.Length; ++j)
		{
			int id = int.Parse(ids[j]);
			values.Add(id <= 0 ? null : id);
			values.Add(id <= 0 ? 1 : Owned(_db, user, j, id, int.Parse(marks[j])));
		}
		Exec(_db, "INSERT INTO `playerships` VALUES (" + string.Join(", ", values.Select((v, i) => "$" + i)) + ")", values.ToArray());
		return "done";
	}

	// A part fits a slot if it is of the slot's type and the user bought that mark
	static int Owned(SqliteConnection _db, int _user, int _slot, int _part, int _mark)
	{
		if ((string)Scalar(_db, "SELECT `partType` FROM `part` WHERE `shopID` = $0", _part) != SLOT_TYPES[_slot]) throw new Fail("part " + _part + " does not fit slot " + SLOTS[_slot]);
		object bought = Scalar(_db, "SELECT `boughtMarks` FROM `unlockedparts` WHERE `FK_userID` = $0 AND `FK_partID` = $1", _user, _part);
		if (_mark < 1 || _mark > NB_MARKS || bought == null || ((string)bought).Split(';')[_mark - 1] != "true") throw new Fail("mark " + _mark + " of part " + _part + " is not owned");
		return _mark;
	}

	static string ShipName(string _name)
	{
		return _name.Length > 0 && _name.IndexOfAny(new[] { ':', '|', ';', ',' }) < 0 ? _name : throw new Fail("bad ship name " + _name);
	}

	static int Specie(string _specie)
	{
		int specie = int.Parse(_specie);
		return specie >= 1 && specie <= 4 ? specie : throw new Fail("no specie " + _specie);
	}

	// Part generation tool; partInfo = PartInfo.ConvertToDBString: part fields, then |Mk:markName:description:short:mode:damageTypes:38 stats per mark and mode
	string Tool(SqliteConnection _db, string _script, Dictionary<string, string> _f)
	{
		switch (_script)
		{
			case "loadpartdata_tool.php":
				string rows = Rows(_db, "SELECT `part`.*, `stats`.* FROM `part` LEFT JOIN `stats` ON `stats`.`FK_partID` = `part`.`shopID` " +
					"WHERE `shopID` = $0 ORDER BY `Mark`, `mode`", ":", "|", Int(_f, "partID"));
				return rows.Length > 0 ? rows : throw new Fail("no part " + Field(_f, "partID"));
			case "deletepart_tool.php":
				CheckHash(_f, Field(_f, "partID"));
				int part = Int(_f, "partID");
				Exec(_db, "DELETE FROM `stats` WHERE `FK_partID` = $0", part);
				Exec(_db, "DELETE FROM `unlockedparts` WHERE `FK_partID` = $0", part);
				foreach (string slot in SLOTS) Exec(_db, "UPDATE `playerships` SET `FK_" + slot + "ID` = NULL, `" + slot + "Mark` = 1 WHERE `FK_" + slot + "ID` = $0", part);
				if (Exec(_db, "DELETE FROM `part` WHERE `shopID` = $0", part) == 0) throw new Fail("no part " + part);
				return "done";
			case "insertpartdata_tool.php":
			case "updatepartdata_tool.php":
				string info = Field(_f, "partInfo");
				CheckHash(_f, info.Length >= 25 ? info.Substring(5, 20) : info);
				string[] rowsInfo = info.Split('|');
				object[] partRow = PartRow(rowsInfo[0]);
				bool insert = _script == "insertpartdata_tool.php";
				bool exists = Scalar(_db, "SELECT 1 FROM `part` WHERE `shopID` = $0", partRow[0]) != null;
				if (exists == insert) throw new Fail("part " + partRow[0] + (insert ? " exists" : " does not exist"));
				Exec(_db, "INSERT OR REPLACE INTO `part` VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11)", partRow);
				bool[][] marksExist = insert ? null : new[] { Flags(Field(_f, "markYinExist")), Flags(Field(_f, "markYanExist")) };
				for (int i = 1; i < rowsInfo.Length; ++i)
				{
					object[] statRow = StatRow(partRow[0], rowsInfo[i]);
					int mark = (string)statRow[1] == "Mk1" ? 0 : (string)statRow[1] == "Mk2" ? 1 : (string)statRow[1] == "Mk3" ? 2 : 3;
					bool[] flags = marksExist?[(string)statRow[5] == "Yin" ? 0 : 1];
					if (flags != null && flags[mark] && Exec(_db, "DELETE FROM `stats` WHERE `FK_partID` = $0 AND `Mark` = $1 AND `mode` = $2", statRow[0], statRow[1], statRow[5]) == 0)
						throw new Fail(statRow[1] + " " + statRow[5] + " of part " + partRow[0] + " does not exist");
					Exec(_db, (flags == null && !insert ? "INSERT OR REPLACE" : "INSERT") + " INTO `stats` VALUES (" +
						string.Join(", ", statRow.Select((v, k) => "$" + k)) + ")", statRow);
				}
				string unlockedMarks = insert ? Field(_f, "unlockedMarks") : string.Empty;
				if (unlockedMarks.Length > 0 && Flags(unlockedMarks) == null) throw new Fail("bad unlocked marks " + unlockedMarks);
				if (unlockedMarks.Length > 0)
					Exec(_db, "INSERT OR IGNORE INTO `unlockedparts` SELECT `userID`, $0, $1, 0 FROM `users` WHERE `userID` <> $2",
						partRow[0], string.Join(";", Flags(unlockedMarks).Select(b => b ? "true" : "false")), DRONES_USER);
				return "done";
		}
		throw new Fail("no such script " + _script);
	}

	static object[] PartRow(string _row)
	{
		string[] f = _row.Split(':');
		if (f.Length != PART_FIELDS) throw new Fail("a part has " + PART_FIELDS + " fields");
		if (!PART_TYPES.Contains(f[2])) throw new Fail("no part type " + f[2]);
		for (int i = 7; i < 11; ++i)
			if (!Regex.IsMatch(f[i], "^[0-9]+;[0-9]+$")) throw new Fail("bad mark requirement " + f[i]);
		if (!Regex.IsMatch(f[11], "^([0-9]+(;[0-9]+)*)?$")) throw new Fail("bad required parts " + f[11]);
		return new object[] { int.Parse(f[0]), int.Parse(f[1]), f[2], f[3], f[4], int.Parse(f[5]), f[6], f[7], f[8], f[9], f[10], f[11] };
	}

	static object[] StatRow(object _part, string _row)
	{
		string[] f = _row.Split(':');
		if (f.Length != STAT_FIELDS) throw new Fail("a mark has " + STAT_FIELDS + " fields");
		if (!Regex.IsMatch(f[0], "^Mk[1-4]$") || (f[4] != "Yin" && f[4] != "Yan")) throw new Fail("bad mark " + f[0] + " " + f[4]);
		return new object[] { _part, f[0], f[1], f[2], f[3], f[4], int.Parse(f[5]) }.Concat(f.Skip(6).Select(s => (object)Float(s))).ToArray();
	}

	// four marks as true/false (or 1/0) joined by ';'
	static bool[] Flags(string _text)
	{
		string[] f = _text.Split(';');
		if (f.Length != NB_MARKS || f.Any(s => s != "true" && s != "false" && s != "1" && s != "0" && s != "True" && s != "False")) return null;
		return f.Select(s => s == "true" || s == "1" || s == "True").ToArray();
	}

	void CheckHash(Dictionary<string, string> _f, string _data)
	{
		if (!Md5(_data + SecretKey).Equals(Field(_f, "hash"), StringComparison.OrdinalIgnoreCase)) throw new Fail("wrong hash");
	}

	static string Field(Dictionary<string, string> _f, string _name)
	{
		return _f.TryGetValue(_name, out string value) ? value : throw new Fail("missing field " + _name);
	}

	static int Int(Dictionary<string, string> _f, string _name) { return int.Parse(Field(_f, _name), INV); }

	static double Float(string _text) { return double.Parse(_text.Replace(',', '.'), INV); }

	static int User(SqliteConnection _db, int _user)
	{
		return Scalar(_db, "SELECT 1 FROM `users` WHERE `userID` = $0", _user) != null ? _user : throw new Fail("no user " + _user);
	}

	static SqliteCommand Command(SqliteConnection _db, string _sql, params object[] _args)
	{
		SqliteCommand command = _db.CreateCommand();
		command.CommandText = _sql;
		for (int i = 0; i < _args.Length; ++i) command.Parameters.AddWithValue("$" + i, _args[i] ?? DBNull.Value);
		return command;
	}

	static int Exec(SqliteConnection _db, string _sql, params object[] _args)
	{
		using SqliteCommand command = Command(_db, _sql, _args);
		return command.ExecuteNonQuery();
	}

	static object Scalar(SqliteConnection _db, string _sql, params object[] _args)
	{
		using SqliteCommand command = Command(_db, _sql, _args);
		object value = command.ExecuteScalar();
		return value is DBNull ? null : value;
	}

	static string[] Row(SqliteConnection _db, string _sql, params object[] _args)
	{
		string[] rows = Rows(_db, _sql, "\u0001", "\u0002", _args).Split('\u0002');
		return rows[0].Length > 0 ? rows[0].Split('\u0001') : null;
	}

	static List<long> Column(SqliteConnection _db, string _sql, params object[] _args)
	{
		using SqliteCommand command = Command(_db, _sql, _args);
		using SqliteDataReader reader = command.ExecuteReader();
		List<long> values = new List<long>();
		while (reader.Read())
			for (int i = 0; i < reader.FieldCount; ++i) values.Add(reader.IsDBNull(i) ? 0 : reader.GetInt64(i));
		return values;
	}

	// Fields as text (NULL = empty, numbers invariant) joined by _fieldSeparator, rows by _rowSeparator
	static string Rows(SqliteConnection _db, string _sql, string _fieldSeparator, string _rowSeparator, params object[] _args)
	{
		using SqliteCommand command = Command(_db, _sql, _args);
		using SqliteDataReader reader = command.ExecuteReader();
		StringBuilder text = new StringBuilder();
		for (bool first = true; reader.Read(); first = false)
		{
			if (!first) text.Append(_rowSeparator);
			for (int i = 0; i < reader.FieldCount; ++i)
				text.Append(i > 0 ? _fieldSeparator : string.Empty).Append(Convert.ToString(reader.GetValue(i), INV));
		}
		return text.ToString();
	}
}
