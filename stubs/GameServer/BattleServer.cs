// Stand-in of the game's web/matching/battle servers: the battle server (JSON-line envelopes with protocol ids).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer;

internal sealed class BattleServer
{
	// Contract ids: client literals 1 (stage/map), 2 (ready), 5 (hp + notes left), 8 (forfeit);
	// server USER_DATA 3, START 4, GAME_END 6; relayed NOTE 10, SKILL 11, EMOTICON 12.
	private const int StageAnnounce = 1, Ready = 2, HpReport = 5, Forfeit = 8;
	private const int UserData = 3, StartGame = 4, GameEnd = 6, Note = 10, Skill = 11, Emoticon = 12;
	private const int Win = 0, Lose = 1, Draw = 2, ExitWin = 3, NetworkWin = 4;
	// NOTE_STATE CLEAR and ENDLINE; both sides start at 300 HP and a missed note costs 10 (GameData.noteDamage).
	private const int Cleared = 1, Missed = 2, StartHp = 300, NoteDamage = 10;

	private sealed class Room
	{
		public MatchInfo Match;
		public Dictionary<string, LineConnection> Links = new Dictionary<string, LineConnection>();
		public HashSet<string> ReadySet = new HashSet<string>();
		public HashSet<string> Finished = new HashSet<string>();
		public Dictionary<string, int> Hp = new Dictionary<string, int>();
		/// <summary>Each side's played notes (user id + lineAndRow), and the sides that missed one.</summary>
		public HashSet<string> Played = new HashSet<string>(), Missers = new HashSet<string>();
		public int Stage, Map;
		public bool Started, Ended;
	}

	private readonly GameServer server;
	private readonly LineServer lines = new LineServer();
	private readonly object sync = new object();
	private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	private readonly Dictionary<LineConnection, (Room Room, string UserId)> seats = new Dictionary<LineConnection, (Room, string)>();

	public int Port => lines.Port;

	public BattleServer(GameServer server)
	{
		this.server = server;
	}

	public void Start(int port)
	{
		lines.Start(port, _ => { }, OnLine, OnClose);
	}

	public void Stop()
	{
		lines.Stop();
	}

	private void OnLine(LineConnection link, string line)
	{
		server.LogBattle(line);
		JObject env = JObject.Parse(line);
		int protocol = (int)env["protocol_id"];
		string userId = (string)env["user_id"] ?? "";
		string message = (string)env["message"] ?? "";
		lock (sync)
		{
			Room room = Seat(link, userId, (string)env["battle_id"] ?? "");
			switch (protocol)
			{
				case StageAnnounce: AnswerUserData(room, userId, message); break;
				case Ready: MarkReady(room, userId); break;
				case Note: Relay(room, protocol, userId, message, true); PlayNote(room, userId, JObject.Parse(message)); break;
				case Skill: Relay(room, protocol, userId, message, true); break;
				case Emoticon: Relay(room, protocol, userId, message, false); break;
				case HpReport: ReportHp(room, userId, JObject.Parse(message)); break;
				case Forfeit: if (!room.Ended) End(room, room.Links.Keys.ToDictionary(id => id, id => id == userId ? Lose : ExitWin)); break;
			}
		}
	}

	private void OnClose(LineConnection link)
	{
		lock (sync)
		{
			if (!seats.Remove(link, out var seat)) return;
			Room room = seat.Room;
			if (room.Links.TryGetValue(seat.UserId, out LineConnection current) && current == link)
				room.Links.Remove(seat.UserId);
			if (room.Started && !room.Ended && room.Match.Ai == null && room.Links.Count > 0)
				End(room, room.Links.Keys.ToDictionary(id => id, _ => NetworkWin));
			if (room.Links.Count == 0)
				rooms.Remove(room.Match.BattleId);
		}
	}

	/// <summary>The room of battle_id, made from the matching server's record; an unknown id plays a computer opponent.</summary>
	private Room Seat(LineConnection link, string userId, string battleId)
	{
		if (!rooms.TryGetValue(battleId, out Room room))
		{
			if (!server.Matches.TryGetValue(battleId, out MatchInfo match))
				match = new MatchInfo { BattleId = battleId, Players = { PlayerFromStore(userId) }, Ai = PickAi(userId) };
			room = new Room { Match = match };
			if (match.Ai != null)
				room.Hp[match.Ai.Name] = StartHp;
			rooms[battleId] = room;
		}
		room.Links[userId] = link;
		seats[link] = (room, userId);
		return room;
	}

	private MatchPlayer PlayerFromStore(string userId)
	{
		lock (server.Store.Sync)
		{
			User user = server.Store.GetUser(userId);
			return new MatchPlayer {
				UserId = userId, UserName = user?.UserName ?? "", Point = user?.MagnetPoint ?? 0,
				Cards = user?.Deck.ToArray() ?? new[] { "", "", "" }, BattleType = "N",
			};
		}
	}

	private AiOpponent PickAi(string userId)
	{
		lock (server.Store.Sync) return server.Store.PickAi(server.Store.GetUser(userId)?.MagnetPoint ?? 0);
	}

	private static void Send(LineConnection link, object envelope)
	{
		link?.Send(JsonConvert.SerializeObject(envelope));
	}

	/// <summary>Against the computer the answer comes at once; two players are answered together once both have their battle link.</summary>
	private void AnswerUserData(Room room, string userId, string message)
	{
		if (room.Stage == 0)
		{
			JObject stage = message.Length > 0 ? JObject.Parse(message) : new JObject();
			room.Stage = Math.Max(1, (int?)stage["stage_level"] ?? 0);
			room.Map = Math.Max(1, (int?)stage["map_id"] ?? 0);
		}
		string[] sides = room.Match.Ai != null ? new[] { userId } : room.Match.Players.Select(p => p.UserId).ToArray();
		if (sides.All(room.Links.ContainsKey))
			foreach (string side in sides)
				SendUserData(room, side);
	}

	private void SendUserData(Room room, string userId)
	{
		object opponent;
		if (room.Match.Ai != null)
		{
			AiOpponent ai = room.Match.Ai;
			opponent = new { user_name = ai.Name, opponent_id = "", point = ai.Point, card1 = ai.Cards[0], card2 = ai.Cards[1], card3 = ai.Cards[2] };
		}
		else
		{
			MatchPlayer other = room.Match.Players.FirstOrDefault(p => p.UserId != userId) ?? room.Match.Players[0];
			opponent = new { user_name = other.UserName, opponent_id = other.UserId, point = other.Point, card1 = other.Cards[0], card2 = other.Cards[1], card3 = other.Cards[2] };
		}
		Send(room.Links[userId], new {
			protocol_id = UserData, user_id = userId, stage_level = room.Stage.ToString(), map_id = room.Map.ToString(),
			message = JsonConvert.SerializeObject(opponent),
		});
	}

	/// <summary>START goes out once every human side is ready; a computer opponent is ready at once.</summary>
	private void MarkReady(Room room, string userId)
	{
		room.ReadySet.Add(userId);
		if (room.Started || !room.Match.Players.All(p => room.ReadySet.Contains(p.UserId))) return;
		room.Started = true;
		foreach (var side in room.Links)
			Send(side.Value, new { protocol_id = StartGame, user_id = side.Key, message = "" });
	}

	/// <summary>Notes and skills go to both sides (the sender acts on its echo); an emoticon only to the other side.</summary>
	private static void Relay(Room room, int protocol, string userId, string message, bool echo)
	{
		foreach (var side in room.Links)
		{
			if (side.Key == userId && !echo) continue;
			Send(side.Value, new { protocol_id = protocol, user_id = userId, message });
		}
	}

	/// <summary>
	/// A side's first clear or miss of a note counts (a cleared slide note still reports the end line); a miss
	/// is kept for the perfect bonus. Against the computer, each note the player clears or misses gets the
	/// computer's own result for that note under the computer's name: a clear at the set accuracy, else a
	/// miss, which costs the computer 10 HP as the game's rule does; at 0 HP it loses at once.
	/// </summary>
	private void PlayNote(Room room, string userId, JObject note)
	{
		int state = (int?)note["noteState"] ?? 0;
		if ((state != Cleared && state != Missed) || !room.Played.Add(userId + note["lineAndRow"])) return;
		if (state == Missed) room.Missers.Add(userId);
		AiOpponent ai = room.Match.Ai;
		if (ai == null || room.Ended) return;
		bool clear = Random.Shared.NextDouble() < server.Options.AiAccuracy;
		note["noteState"] = clear ? Cleared : Missed;
		Relay(room, Note, ai.Name, note.ToString(Formatting.None), true);
		if (!clear && (room.Hp[ai.Name] -= NoteDamage) <= 0)
			End(room, new Dictionary<string, int> { [userId] = Win });
	}

	/// <summary>
	/// A report with hp 0 loses at once. A report with no notes left finishes that side; when every
	/// human side has finished, the higher hp wins (equal hp is a draw), the computer's hp included.
	/// </summary>
	private void ReportHp(Room room, string userId, JObject hp)
	{
		if (room.Ended) return;
		int value = (int?)hp["hp"] ?? 0;
		room.Hp[userId] = value;
		if (value <= 0)
		{
			End(room, room.Links.Keys.ToDictionary(id => id, id => id == userId ? Lose : Win));
			return;
		}
		if (((int?)hp["noteCnt"] ?? 0) > 0) return;
		room.Finished.Add(userId);
		if (!room.Match.Players.All(p => room.Finished.Contains(p.UserId))) return;
		int best = room.Hp.Values.Max();
		bool tie = room.Hp.Values.Count(v => v == best) > 1;
		End(room, room.Match.Players.ToDictionary(p => p.UserId, p => tie ? Draw : room.Hp[p.UserId] == best ? Win : Lose));
	}

	private void End(Room room, Dictionary<string, int> results)
	{
		room.Ended = true;
		foreach (var result in results)
		{
			MatchPlayer player = room.Match.Players.FirstOrDefault(p => p.UserId == result.Key) ?? PlayerFromStore(result.Key);
			MatchPlayer other = room.Match.Players.FirstOrDefault(p => p.UserId != result.Key);
			object endData = Reward(player, other, result.Value, !room.Missers.Contains(result.Key));
			room.Links.TryGetValue(result.Key, out LineConnection link);
			Send(link, new { protocol_id = GameEnd, user_id = result.Key, message = JsonConvert.SerializeObject(endData) });
		}
	}

	/// <summary>
	/// NetEndData for one side, written to the store too. Win: +20 points (rank and revenge
	/// battles), +50 coins, one card, the first chest kind in the first empty slot; revenge win +10 revenge
	/// points; a win with no missed note (perfect) one map piece, up to the map limit. Lose: -10 points
	/// (rank and revenge), +10 coins. Draw: +20 coins.
	/// </summary>
	private object Reward(MatchPlayer player, MatchPlayer other, int result, bool perfect)
	{
		bool won = result == Win || result == ExitWin || result == NetworkWin;
		bool ranked = player.BattleType == "N" || player.BattleType == "R";
		int points = ranked ? (won ? 20 : result == Lose ? -10 : 0) : 0;
		int coins = won ? 50 : result == Lose ? 10 : 20;
		int revenge = won && player.BattleType == "R" ? 10 : 0;
		string card = won ? Store.CharacterIds[Random.Shared.Next(Store.CharacterIds.Length)] : null;
		int level = 0, chest = 0, chestIndex = 0, maps = 0;

		lock (server.Store.Sync)
		{
			User user = server.Store.GetUser(player.UserId);
			if (user != null)
			{
				int before = user.MagnetPoint;
				user.MagnetPoint = Math.Max(0, user.MagnetPoint + points);
				points = user.MagnetPoint - before;
				user.Coins = Math.Min(Store.MaxCoins, user.Coins + coins);
				user.RevengePoint += revenge;
				maps = result == Win && perfect && user.Maps < Store.MaxMaps ? 1 : 0;
				user.Maps += maps;
				if (card != null) user.Cards[card] = Store.CardCount(user, card) + 1;
				int slot = won ? Array.IndexOf(user.Chests, 0) : -1;
				if (slot >= 0)
				{
					chest = server.Store.ChestKinds[0].ChestId;
					chestIndex = slot + 1;
					user.Chests[slot] = chest;
					user.ChestRegTimes[slot] = DateTime.UtcNow.ToString(Store.TimeFormat);
				}
				int newLevel = Store.LevelFor(user.MagnetPoint);
				if (newLevel != user.Level) level = user.Level = newLevel;
				user.LastBattleTime = DateTime.UtcNow.ToString(Store.TimeFormat);
				if (other != null && server.Store.GetUser(other.UserId) != null)
				{
					if (!user.RecentResults.TryGetValue(other.UserId, out List<string> recent))
						user.RecentResults[other.UserId] = recent = new List<string>();
					recent.Insert(0, won ? "W" : result == Lose ? "L" : "D");
					if (recent.Count > 3) recent.RemoveAt(3);
				}
			}
		}

		return new {
			level, game_result = result, magnet_point = points, coin = coins, chest_index = chestIndex, chest,
			map_piece = maps, revenge_point = revenge, get_card_name = card, get_card_cnt = card != null ? 1 : 0,
		};
	}
}
