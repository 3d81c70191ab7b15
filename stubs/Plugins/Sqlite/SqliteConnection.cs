// Stand-in for Mono.Data.Sqlite.SqliteConnection (Mono's SQLite provider), handing on to Microsoft.Data.Sqlite; not the real Mono.Data.Sqlite.
using System.Data;

namespace Mono.Data.Sqlite
{
	public class SqliteConnection : IDbConnection
	{
		readonly Microsoft.Data.Sqlite.SqliteConnection m_connection = new Microsoft.Data.Sqlite.SqliteConnection();
		string m_connectionString;

		public SqliteConnection(string _connectionString)
		{
			ConnectionString = _connectionString;
		}

		public string ConnectionString
		{
			get { return m_connectionString; }
			set
			{
				m_connectionString = value;
				m_connection.ConnectionString = Translate(value);
			}
		}

		public int ConnectionTimeout { get { return m_connection.ConnectionTimeout; } }
		public string Database { get { return m_connection.Database; } }
		public System.Data.ConnectionState State { get { return m_connection.State; } }

		/// <summary>
		/// Transactions and commands come from Microsoft.Data.Sqlite, unlike Mono, which returns
		/// its own SqliteTransaction and SqliteCommand.
		/// </summary>
		public IDbTransaction BeginTransaction() { return m_connection.BeginTransaction(); }
		public IDbTransaction BeginTransaction(IsolationLevel _level) { return m_connection.BeginTransaction(_level); }
		public void ChangeDatabase(string _databaseName) { m_connection.ChangeDatabase(_databaseName); }
		public IDbCommand CreateCommand() { return m_connection.CreateCommand(); }
		public void Open() { m_connection.Open(); }
		public void Close() { m_connection.Close(); }
		public void Dispose() { m_connection.Dispose(); }

		// Mono's "URI=file:<path>" (or "Data Source=<path>") becomes Microsoft's "Data Source=<path>"; Mono-only keys are dropped
		static string Translate(string _mono)
		{
			Microsoft.Data.Sqlite.SqliteConnectionStringBuilder builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder();
			foreach (string part in (_mono ?? string.Empty).Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq < 0) continue;
				string key = part.Substring(0, eq).Trim().ToLowerInvariant();
				string value = part.Substring(eq + 1).Trim();
				// Other keys are dropped, so Mono options such as Read Only have no effect here.
				if (key == "uri") builder.DataSource = value.StartsWith("file://") ? value.Substring(7) : value.StartsWith("file:") ? value.Substring(5) : value;
				else if (key == "data source") builder.DataSource = value;
			}
			return builder.ToString();
		}
	}
}
