// Stand-in for the game's PHP database server, started from the command line; not the real server.
using System;
using System.Threading;

namespace DbServer;

static class Program
{
	// DbServer [port (8080)] [secret key]
	static void Main(string[] _args)
	{
		using Server server = Server.Start(_args.Length > 0 ? int.Parse(_args[0]) : 8080, _args.Length > 1 ? _args[1] : Server.DefaultSecretKey);
		Console.WriteLine("DbServer on http://127.0.0.1:" + server.Port + "/ (Enter or Ctrl+C stops it)");
		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (_sender, _event) => { _event.Cancel = true; stop.Set(); };
		new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
		stop.Wait();
	}
}
