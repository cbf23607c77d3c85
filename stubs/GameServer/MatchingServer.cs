// Stand-in of the game's web/matching/battle servers: the matching server (JSON lines, NetUserData in, protocol names out).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer;

internal sealed class MatchingServer
{
	private sealed class Client
	{
		public LineConnection Link;
		public MatchPlayer Player;
		public bool Connected;
		public bool Closed;
		public Client Partner;
		public bool Matched;
		public bool Reached;
	}

	private sealed class Waiter
	{
		public Client Client;
		/// <summary>The user a friendly/revenge request waits for; null for a rank match.</summary>
		public string Target;
		public DateTime Since;
		public HashSet<Client> Invited = new HashSet<Client>();
	}

	private readonly GameServer server;
	private readonly LineServer lines = new LineServer();
	private readonly object sync = new object();
	private readonly Dictionary<LineConnection, Client> clients = new Dictionary<LineConnection, Client>();
	private readonly List<Waiter> queue = new List<Waiter>();
	private Timer timer;
	private static int battleNumber;

	public int Port => lines.Port;

	public MatchingServer(GameServer server)
	{
		this.server = server;
	}

	public void Start(int port)
	{
		lines.Start(port, OnOpen, OnLine, OnClose);
		timer = new Timer(_ => Tick(), null, 50, 50);
	}

	public void Stop()
	{
		timer?.Dispose();
		lines.Stop();
	}

	private void OnOpen(LineConnection link)
	{
		lock (sync) clients[link] = new Client { Link = link };
	}

	private void OnLine(LineConnection link, string line)
	{
		server.LogMatching(line);
		JObject m = JObject.Parse(line);
		lock (sync)
		{
			if (!clients.TryGetValue(link, out Client c)) return;
			c.Player = ReadPlayer(m);
			switch ((string)m["protocol"])
			{
				case "CONNECT":
					c.Connected = true;
					break;
				case "DATA":
					Queue(c, c.Player.BattleType, (string)m["opponent_id"] ?? "");
					break;
				case "REDAY":
					c.Reached = true;
					Send(c, new { protocol = "REDAY" });
					break;
			}
		}
	}

	private void OnClose(LineConnection link)
	{
		lock (sync)
		{
			if (!clients.Remove(link, out Client c)) return;
			c.Closed = true;
			queue.RemoveAll(w => w.Client == c);
			// The partner hears of the drop only while neither side has reached the battle server.
			if (c.Partner != null && !c.Reached && !c.Partner.Reached && !c.Partner.Closed)
				Send(c.Partner, new { protocol = "LIFE" });
		}
	}

	private static MatchPlayer ReadPlayer(JObject m)
	{
		return new MatchPlayer {
			UserId = (string)m["user_id"] ?? "",
			UserName = (string)m["user_name"] ?? "",
			Point = int.TryParse((string)m["point"], out int point) ? point : 0,
			Cards = new[] { (string)m["card1"] ?? "", (string)m["card2"] ?? "", (string)m["card3"] ?? "" },
			BattleType = (string)m["battle_type"] ?? "N",
		};
	}

	private void Queue(Client c, string battleType, string opponentId)
	{
		queue.RemoveAll(w => w.Client == c);
		if (battleType == "S")
		{
			MatchAi(c, StoryOpponent(opponentId));
			return;
		}
		string target = (battleType == "F" || battleType == "R") && opponentId.Length > 0 ? opponentId : null;
		string me = c.Player.UserId;
		Waiter partner = target != null
			? queue.FirstOrDefault(w => w.Client.Player.UserId == target && (w.Target == null || w.Target == me))
			: queue.FirstOrDefault(w => w.Target == me) ?? queue.FirstOrDefault(w => w.Target == null && w.Client.Player.UserId != me);
		if (partner == null)
		{
			queue.Add(new Waiter { Client = c, Target = target, Since = DateTime.UtcNow });
			return;
		}
		queue.Remove(partner);
		string battleId = NewBattleId();
		MatchInfo match = new MatchInfo { BattleId = battleId, Players = { partner.Client.Player, c.Player } };
		server.Matches[battleId] = match;
		partner.Client.Partner = c;
		c.Partner = partner.Client;
		foreach (Client side in new[] { partner.Client, c })
		{
			side.Matched = true;
			Send(side, new { protocol = "DATA", battle_id = battleId, ai_flag = "P" });
		}
	}

	private void MatchAi(Client c, AiOpponent ai)
	{
		string battleId = NewBattleId();
		server.Matches[battleId] = new MatchInfo { BattleId = battleId, Players = { c.Player }, Ai = ai };
		c.Matched = true;
		Send(c, new { protocol = "DATA", battle_id = battleId, ai_flag = "A" });
	}

	/// <summary>A story battle's opponent is a character: its name is the character id (a story-script key).</summary>
	private static AiOpponent StoryOpponent(string storyIndex)
	{
		string[] ids = Store.CharacterIds;
		int i = int.TryParse(storyIndex, out int n) ? Math.Abs(n) % ids.Length : 0;
		return new AiOpponent { Name = ids[i], Point = 0, Cards = new[] { ids[i], ids[(i + 1) % ids.Length], ids[(i + 2) % ids.Length] } };
	}

	private void Tick()
	{
		lock (sync)
		{
			DateTime now = DateTime.UtcNow;
			foreach (Waiter w in queue.ToList())
			{
				if (w.Target == null && now - w.Since >= server.Options.AiMatchDelay)
				{
					queue.Remove(w);
					AiOpponent ai;
					lock (server.Store.Sync) ai = server.Store.PickAi(w.Client.Player.Point);
					MatchAi(w.Client, ai);
				}
				else if (w.Target != null && now - w.Since >= server.Options.FriendMatchWait)
				{
					queue.Remove(w);
					Send(w.Client, new { protocol = "NOTFOUND" });
				}
				else
				{
					Invite(w);
				}
			}
		}
	}

	/// <summary>Offers a battle once per waiting period to idle connected players (only the target for a friendly request).</summary>
	private void Invite(Waiter w)
	{
		foreach (Client idle in clients.Values)
		{
			if (idle == w.Client || !idle.Connected || idle.Matched || w.Invited.Contains(idle)) continue;
			if (queue.Any(q => q.Client == idle) || idle.Player.UserId == w.Client.Player.UserId) continue;
			if (w.Target != null && idle.Player.UserId != w.Target) continue;
			w.Invited.Add(idle);
			Send(idle, new { protocol = "CONNECT" });
		}
	}

	private static string NewBattleId()
	{
		return "b" + Interlocked.Increment(ref battleNumber);
	}

	private static void Send(Client c, object message)
	{
		c.Link.Send(JsonConvert.SerializeObject(message));
	}
}
