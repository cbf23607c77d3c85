// Stand-in of the game's web/matching/battle servers: runs them until Ctrl+C.
namespace StandInServer;

public static class Program
{
	/// <summary>Arguments: [--web 6092] [--matching 6091] [--battle 6090] [--notemap DIR] (default DIR: src/Resources/NoteMap if present).</summary>
	public static int Main(string[] args)
	{
		ServerOptions options = new ServerOptions();
		if (Directory.Exists("src/Resources/NoteMap"))
			options.NoteMapRoot = Path.GetFullPath("src/Resources/NoteMap");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--web": options.WebPort = int.Parse(args[i + 1]); break;
				case "--matching": options.MatchingPort = int.Parse(args[i + 1]); break;
				case "--battle": options.BattlePort = int.Parse(args[i + 1]); break;
				case "--notemap": options.NoteMapRoot = Path.GetFullPath(args[i + 1]); break;
				default:
					Console.Error.WriteLine("usage: GameServer [--web PORT] [--matching PORT] [--battle PORT] [--notemap DIR]");
					return 2;
			}
		}

		using GameServer server = new GameServer(options);
		server.Start();
		Console.WriteLine("web http://127.0.0.1:" + server.WebPort + "/  matching 127.0.0.1:" + server.MatchingPort
			+ "  battle 127.0.0.1:" + server.BattlePort + "  (Ctrl+C stops)");
		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
		stop.Wait();
		return 0;
	}
}
