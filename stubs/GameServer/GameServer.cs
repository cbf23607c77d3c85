// Stand-in of the game's web/matching/battle servers: one object that runs all three on 127.0.0.1.
namespace StandInServer;

/// <summary>What /data/checkVersion does: answer with a CheckLoginResult code, never answer, or fail with HTTP 500.</summary>
public enum VersionAnswer { Success = 1, UpdateApp = 2, AppCheck = 3, ServerCheck = 4, NoAnswer, ServerError }

public sealed class ServerOptions
{
	/// <summary>Ports on 127.0.0.1; 0 picks a free port.</summary>
	public int WebPort = 6092;
	public int MatchingPort = 6091;
	public int BattlePort = 6090;
	/// <summary>Read on every version check, so a test may change it while the server runs.</summary>
	public VersionAnswer VersionAnswer = VersionAnswer.Success;
	/// <summary>How long a lone rank-match player waits before a computer opponent is matched.</summary>
	public TimeSpan AiMatchDelay = TimeSpan.FromSeconds(3);
	/// <summary>The share of notes the computer opponent clears (each note drawn at random).</summary>
	public double AiAccuracy = 0.8;
	/// <summary>How long a friendly/revenge request waits for its opponent before NOTFOUND.</summary>
	public TimeSpan FriendMatchWait = TimeSpan.FromSeconds(15);
	/// <summary>Folder of note maps as &lt;stage&gt;/&lt;map&gt;.txt, served by /data/mapData.</summary>
	public string NoteMapRoot;
	/// <summary>UTC hour of the daily revenge-ticket reset.</summary>
	public int TicketResetHourUtc = 0;
}

public sealed record WebRequest(string Path, IReadOnlyDictionary<string, string> Fields);

/// <summary>One side of a match as the matching server learned it (from the player's NetUserData).</summary>
internal sealed class MatchPlayer
{
	public string UserId;
	public string UserName;
	public int Point;
	public string[] Cards;
	/// <summary>The battle_type this player sent (N, S, R, F).</summary>
	public string BattleType;
}

/// <summary>A match made by the matching server, looked up by the battle server through its battle_id.</summary>
internal sealed class MatchInfo
{
	public string BattleId;
	public List<MatchPlayer> Players = new List<MatchPlayer>();
	/// <summary>Null for a match between two players.</summary>
	public AiOpponent Ai;
}

public sealed class GameServer : IDisposable
{
	private readonly ServerOptions options;
	private readonly WebServer web;
	private readonly MatchingServer matching;
	private readonly BattleServer battle;
	private readonly List<WebRequest> webRequests = new List<WebRequest>();
	private readonly List<string> matchingReceived = new List<string>();
	private readonly List<string> battleReceived = new List<string>();
	internal readonly System.Collections.Concurrent.ConcurrentDictionary<string, MatchInfo> Matches = new();

	public Store Store { get; }
	public ServerOptions Options => options;
	public int WebPort => web.Port;
	public int MatchingPort => matching.Port;
	public int BattlePort => battle.Port;

	/// <summary>Every web request received, values decrypted.</summary>
	public IReadOnlyList<WebRequest> WebRequests { get { lock (webRequests) return webRequests.ToList(); } }
	/// <summary>Every line received by the matching server.</summary>
	public IReadOnlyList<string> MatchingReceived { get { lock (matchingReceived) return matchingReceived.ToList(); } }
	/// <summary>Every line received by the battle server.</summary>
	public IReadOnlyList<string> BattleReceived { get { lock (battleReceived) return battleReceived.ToList(); } }

	public GameServer(ServerOptions options)
	{
		this.options = options ?? new ServerOptions();
		Store = new Store(this.options.TicketResetHourUtc);
		web = new WebServer(this);
		matching = new MatchingServer(this);
		battle = new BattleServer(this);
	}

	public void Start()
	{
		web.Start(options.WebPort);
		matching.Start(options.MatchingPort);
		battle.Start(options.BattlePort);
	}

	public void Stop()
	{
		web.Stop();
		matching.Stop();
		battle.Stop();
	}

	public void Dispose()
	{
		Stop();
	}

	internal void LogWeb(WebRequest request)
	{
		lock (webRequests) webRequests.Add(request);
	}

	internal void LogMatching(string line)
	{
		lock (matchingReceived) matchingReceived.Add(line);
	}

	internal void LogBattle(string line)
	{
		lock (battleReceived) battleReceived.Add(line);
	}
}
