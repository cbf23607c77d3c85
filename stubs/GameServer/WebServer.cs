// Stand-in of the game's web/matching/battle servers: the web server (HTTP POST forms, AES values, JSON replies).
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace StandInServer;

internal sealed class WebServer
{
	// Result codes of the game's enums (contract): CheckLoginResult, MappingIdResult, LoginGetUserData,
	// CostModifyCode and the shop table share 1 = success.
	private const int Ok = 1;
	private const int MappingFailure = 2, MappingUnknown = 3;
	private const int GetDataFailure = 2;
	private const int ServerError = 2, RequestError = 3, NotEnough = 4, Overflow = 5, MapNotEnough = 5;
	private const int UnknownUser = 2;

	private readonly GameServer server;
	private readonly Store store;
	private HttpListener listener;
	private readonly List<HttpListenerContext> held = new List<HttpListenerContext>();
	private int tradeNumber;

	public int Port { get; private set; }

	public WebServer(GameServer server)
	{
		this.server = server;
		store = server.Store;
	}

	public void Start(int port)
	{
		for (int attempt = 0; ; attempt++)
		{
			int chosen = port != 0 ? port : FreePort();
			HttpListener l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
			try
			{
				l.Start();
			}
			catch (HttpListenerException) when (port == 0 && attempt < 5)
			{
				continue;
			}
			listener = l;
			Port = chosen;
			break;
		}
		_ = AcceptLoop();
	}

	public void Stop()
	{
		lock (held)
		{
			foreach (HttpListenerContext c in held) c.Response.Abort();
			held.Clear();
		}
		listener?.Close();
	}

	private static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	private void Serve(HttpListenerContext context)
	{
		try
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			string path = context.Request.Url.AbsolutePath;
			Dictionary<string, string> form = ParseForm(body);
			server.LogWeb(new WebRequest(path, form));

			if (path == "/data/checkVersion" && server.Options.VersionAnswer == VersionAnswer.NoAnswer)
			{
				lock (held) held.Add(context);
				return;
			}
			if (path == "/data/checkVersion" && server.Options.VersionAnswer == VersionAnswer.ServerError)
			{
				context.Response.StatusCode = 500;
				context.Response.Close();
				return;
			}

			object reply;
			lock (store.Sync)
			{
				try
				{
					reply = Handle(path, form);
				}
				// A purchase the server fails to carry out answers the shop table's server error.
				catch (Exception) when (path == "/shop/buyItem")
				{
					reply = new { resultCode = ServerError };
				}
			}
			if (reply == null)
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("stand-in web server: " + e.Message);
			try
			{
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
			catch (Exception) { }
		}
	}

	/// <summary>Form fields with their values AES-decrypted; a value that does not decrypt is left out.</summary>
	private static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			// A '+' of the Base64 text sent unescaped arrives as a space.
			string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)).Replace(' ', '+');
			try
			{
				form[name] = FormAes.Decrypt(value);
			}
			catch (Exception)
			{
				Console.Error.WriteLine("stand-in web server: field " + name + " does not decrypt");
			}
		}
		return form;
	}

	private object Handle(string path, Dictionary<string, string> f)
	{
		string cmd = Get(f, "cmd");
		switch (path + " " + cmd)
		{
			case "/data/checkVersion check_app_version": return new { resultCode = (int)server.Options.VersionAnswer };
			case "/account/mapping find_mapping_userid": return Mapping(Get(f, "os_id"));
			case "/account/create req_userid": return Create(Get(f, "os_id"), Get(f, "user_name"));
			case "/account/getData login": return LoginData(store.GetUser(Get(f, "user_id")));
			case "/account/checkSession check_session": return new { resultCode = store.GetUser(Get(f, "user_id")) != null ? Ok : UnknownUser };
			case "/account/useMap story_use_usermap": return UseMaps(store.GetUser(Get(f, "user_id")), GetInt(f, "map_count"));
			case "/account/useMap story_use_usergem": return UseGems(store.GetUser(Get(f, "user_id")), GetInt(f, "gem_count"));
			case "/account/ticketReset req_ticket_reset_time": return TicketReset(store.GetUser(Get(f, "user_id")));
			case "/account/facebookLink req_link_facebook": return FacebookLink(store.GetUser(Get(f, "user_id")), Get(f, "facebook_id"));
			case "/account/facebookUnlink req_unlink_facebook": return FacebookUnlink(store.GetUser(Get(f, "user_id")));
			case "/shop/buyItem req_buy_item_timesale": return BuyTimeSale(store.GetUser(Get(f, "user_id")), f);
			case "/shop/buyItem req_buy_item_normal": return BuyNormal(store.GetUser(Get(f, "user_id")), Get(f, "item_id"), Get(f, "item_type"));
			case "/shop/mycardAuth req_mycard_authcode": return MyCardAuth(store.GetUser(Get(f, "user_id")), Get(f, "amount"), Get(f, "currency"));
			case "/shop/buyGem req_buy_gem": return BuyGem(store.GetUser(Get(f, "user_id")), Get(f, "product_id"), Get(f, "receipt"));
			case "/event/adReward req_user_ad_reward": return AdReward(store.GetUser(Get(f, "user_id")), Get(f, "item_type"));
			case "/event/coupon req_use_coupon": return UseCoupon(store.GetUser(Get(f, "user_id")), Get(f, "coupon_code"));
			case "/review/log req_review_to_developer": return Review(Get(f, "user_id"), Get(f, "message"));
			case "/data/mapData get_map_data": return MapData(GetInt(f, "stage_level"), GetInt(f, "map_id"));
			case "/social/friendList req_friend_list": return FriendList(store.GetUser(Get(f, "user_id")));
			case "/social/deleteFriend req_delete_friend": return DeleteFriend(store.GetUser(Get(f, "user_id")), Get(f, "friend_id"));
			case "/social/ranking req_ranking_list": return Ranking(store.GetUser(Get(f, "user_id")));
			case "/social/matchRequest req_match_request": return MatchRequest(store.GetUser(Get(f, "user_id")), store.GetUser(Get(f, "target_id")), Get(f, "match_label"));
			case "/mail/noticeList req_notice_list": return NoticeList(store.GetUser(Get(f, "user_id")));
		}
		return IsKnownPath(path) ? new { resultCode = RequestError } : null;
	}

	private static bool IsKnownPath(string path)
	{
		return path is "/data/checkVersion" or "/account/mapping" or "/account/create" or "/account/getData"
			or "/account/checkSession" or "/account/useMap" or "/account/ticketReset" or "/account/facebookLink"
			or "/account/facebookUnlink" or "/shop/buyItem" or "/shop/mycardAuth" or "/shop/buyGem" or "/event/adReward"
			or "/event/coupon" or "/review/log" or "/data/mapData" or "/social/friendList" or "/social/deleteFriend"
			or "/social/ranking" or "/social/matchRequest" or "/mail/noticeList";
	}

	private static string Get(Dictionary<string, string> f, string name)
	{
		return f.TryGetValue(name, out string value) ? value : "";
	}

	private static int GetInt(Dictionary<string, string> f, string name)
	{
		return int.TryParse(Get(f, name), out int value) ? value : 0;
	}

	private object Mapping(string osId)
	{
		if (osId.Length == 0) return new { resultCode = MappingUnknown, userId = "" };
		User user = store.FindByOsId(osId);
		return user == null ? new { resultCode = MappingFailure, userId = "" } : new { resultCode = Ok, userId = user.UserId };
	}

	private object Create(string osId, string userName)
	{
		if (osId.Length == 0 || userName.Trim().Length == 0) return new { resultCode = MappingUnknown, userId = "" };
		User existing = store.FindByOsId(osId);
		if (existing != null) return new { resultCode = Ok, userId = existing.UserId };
		if (store.FindByName(userName) != null) return new { resultCode = MappingUnknown, userId = "" };
		return new { resultCode = Ok, userId = store.CreateUser(osId, userName).UserId };
	}

	private object LoginData(User user)
	{
		if (user == null)
		{
			return new {
				resultCode = GetDataFailure, userinfo = (object)null,
				cardlist = Array.Empty<object>(), chestlist = Array.Empty<object>(), entercardlist = Array.Empty<object>(),
				chestinfolist = Array.Empty<object>(), timesalelist = Array.Empty<object>(), shopitemlist = Array.Empty<object>(),
				mycardItemList = Array.Empty<object>(),
			};
		}
		store.ApplyTicketReset(user, DateTime.UtcNow);
		return new {
			resultCode = Ok,
			userinfo = new {
				os_type = "A", os_id = user.OsId, device_id = "", user_name = user.UserName, magpoint = user.MagnetPoint,
				user_map = user.Maps, user_gem = user.Gems, user_coin = user.Coins, country_code = "KR", fcm_token = "",
				user_type = "N", reg_time = user.RegTime, user_level = user.Level, revenge_point = user.RevengePoint,
				revenge_ticket = user.RevengeTickets, facebook_id = user.FacebookId,
			},
			cardlist = user.Cards.Where(c => c.Value > 0).Select(c => new { card_name = c.Key, card_count = c.Value }),
			chestlist = user.Chests.Select((id, i) => new { index = i + 1, chestId = id, regTime = user.ChestRegTimes[i], openTime = "" }),
			entercardlist = user.Deck.Select((name, i) => new { enterIndex = i + 1, cardName = name ?? "" }),
			chestinfolist = store.ChestKinds.Select(c => new { chestId = c.ChestId, chestName = c.ChestName, getCard = c.GetCard, unlockTime = c.UnlockTime }),
			timesalelist = store.TimeSales.Select(s => new {
				date = s.Date,
				timesaleItemList = s.Items.Select(i => new { index = i.Index, card_name = i.CardName, price_type = i.PriceType, price_per_count = i.PricePerCount, price = i.Price }),
			}),
			shopitemlist = store.ShopItems.Select(i => new { itemId = i.ItemId, itemType = i.ItemType, itemName = i.ItemName, payType = i.PayType, price = i.Price, amount = i.Amount }),
			mycardItemList = store.MyCardItems.Select(i => new { amount = i.Amount, currency = i.Currency, gem_count = i.GemCount }),
		};
	}

	private static object CostResult(int code, string costType, int value)
	{
		return new { resultCode = code, costType, currentValue = value };
	}

	private object UseMaps(User user, int count)
	{
		if (user == null || count <= 0) return CostResult(RequestError, "M", 0);
		if (user.Maps < count) return CostResult(MapNotEnough, "M", user.Maps);
		user.Maps -= count;
		return CostResult(Ok, "M", user.Maps);
	}

	private object UseGems(User user, int gems)
	{
		if (user == null || gems <= 0) return CostResult(RequestError, "G", 0);
		if (user.Gems < gems) return CostResult(MapNotEnough, "G", user.Gems);
		user.Gems -= gems;
		return CostResult(Ok, "G", user.Gems);
	}

	private object TicketReset(User user)
	{
		if (user == null) return new { resultCode = RequestError, currentRevengeTicket = 0, remainingTime = 0L };
		DateTime now = DateTime.UtcNow;
		store.ApplyTicketReset(user, now);
		long remaining = (long)Math.Ceiling((user.NextTicketReset - now).TotalSeconds);
		return new { resultCode = Ok, currentRevengeTicket = user.RevengeTickets, remainingTime = remaining };
	}

	private object FacebookLink(User user, string facebookId)
	{
		if (user == null || facebookId.Length == 0) return new { resultCode = RequestError };
		if (store.Users.Values.Any(u => u != user && u.FacebookId == facebookId)) return new { resultCode = RequestError };
		user.FacebookId = facebookId;
		return new { resultCode = Ok };
	}

	private object FacebookUnlink(User user)
	{
		if (user == null) return new { resultCode = RequestError };
		user.FacebookId = "";
		return new { resultCode = Ok };
	}

	private object BuyTimeSale(User user, Dictionary<string, string> f)
	{
		string cardName = Get(f, "card_name");
		int buyCount = GetInt(f, "buy_count");
		TimeSaleItem item = store.TimeSales.Where(s => s.Date == Get(f, "timesale_date"))
			.SelectMany(s => s.Items).FirstOrDefault(i => i.Index == GetInt(f, "timesale_index"));
		if (user == null || item == null || item.CardName != cardName || (buyCount != 1 && buyCount != 10))
			return TimeSaleResult(RequestError, "", 0, cardName, 0, 0);

		int cost = buyCount == 10 ? item.Price * 9 : item.Price;
		bool gems = item.PriceType == "G";
		int have = gems ? user.Gems : user.Coins;
		int owned = Store.CardCount(user, cardName);
		int get = buyCount * item.PricePerCount;
		if (have < cost) return TimeSaleResult(NotEnough, item.PriceType, have, cardName, 0, owned);
		if (owned + get > Store.MaxCardCount) return TimeSaleResult(Overflow, item.PriceType, have, cardName, 0, owned);

		if (gems) user.Gems -= cost; else user.Coins -= cost;
		user.Cards[cardName] = owned + get;
		return TimeSaleResult(Ok, item.PriceType, gems ? user.Gems : user.Coins, cardName, get, owned + get);
	}

	private static object TimeSaleResult(int code, string costType, int value, string cardName, int get, int current)
	{
		return new { costType, currentValue = value, resultCode = code, cardName, getCardCount = get, currentCardCount = current };
	}

	private object BuyNormal(User user, string itemId, string itemType)
	{
		ShopItem item = store.ShopItems.FirstOrDefault(i => i.ItemId == itemId);
		if (user == null || item == null || item.ItemType != itemType)
			return new { resultCode = RequestError, currentCoinCount = user?.Coins ?? 0, currentGemCount = user?.Gems ?? 0 };
		bool payGems = item.PayType == "G";
		if ((payGems ? user.Gems : user.Coins) < item.Price)
			return new { resultCode = NotEnough, currentCoinCount = user.Coins, currentGemCount = user.Gems };
		bool givesCoins = item.ItemType == "coin";
		if (givesCoins && (long)user.Coins + item.Amount > Store.MaxCoins)
			return new { resultCode = Overflow, currentCoinCount = user.Coins, currentGemCount = user.Gems };

		if (payGems) user.Gems -= item.Price; else user.Coins -= item.Price;
		if (givesCoins) user.Coins += item.Amount; else user.Gems += item.Amount;
		return new { resultCode = Ok, currentCoinCount = user.Coins, currentGemCount = user.Gems };
	}

	private object MyCardAuth(User user, string amount, string currency)
	{
		MyCardItem item = store.MyCardItems.FirstOrDefault(i => i.Amount == amount && i.Currency == currency);
		if (user == null || item == null)
			return new { ReturnCode = "0", ReturnMsg = "unknown user or amount", AuthCode = "", TradeSeq = "" };
		int n = ++tradeNumber;
		MyCardTrade trade = new MyCardTrade(user.UserId, amount, currency, "local-auth-" + n, "local-trade-" + n);
		store.MyCardTrades.Add(trade);
		return new { ReturnCode = "1", ReturnMsg = "", trade.AuthCode, trade.TradeSeq };
	}

	private object BuyGem(User user, string productId, string receipt)
	{
		if (user == null || !store.GemProducts.TryGetValue(productId, out int gems) || receipt.Length == 0 || store.UsedReceipts.Contains(receipt))
			return new { resultCode = RequestError, currentGemCount = user?.Gems ?? 0, transactionId = "" };
		store.UsedReceipts.Add(receipt);
		user.Gems += gems;
		return new { resultCode = Ok, currentGemCount = user.Gems, transactionId = TransactionId(receipt) };
	}

	private static string TransactionId(string receipt)
	{
		try
		{
			return Newtonsoft.Json.Linq.JObject.Parse(receipt).Value<string>("TransactionID") ?? receipt;
		}
		catch (JsonException)
		{
			return receipt;
		}
	}

	private object AdReward(User user, string itemType)
	{
		if (user == null || itemType != "map") return new { resultCode = RequestError, itemType = "", resultData = "" };
		int get = user.Maps < Store.MaxMaps ? 1 : 0;
		user.Maps += get;
		string data = JsonConvert.SerializeObject(new { getMapCount = get, currentMapCount = user.Maps });
		return new { resultCode = get > 0 ? Ok : Overflow, itemType = "map", resultData = data };
	}

	private object UseCoupon(User user, string code)
	{
		code = code.Trim();
		if (user == null || !store.Coupons.TryGetValue(code, out Coupon coupon) || user.UsedCoupons.Contains(code.ToUpperInvariant()))
			return new { resultCode = RequestError, itemType = "", resultData = "" };
		user.UsedCoupons.Add(code.ToUpperInvariant());
		object data;
		switch (coupon.ItemType)
		{
			case "gem":
				user.Gems += coupon.Amount;
				data = new { resultCode = Ok, getGemCount = coupon.Amount, currentGemCount = user.Gems };
				break;
			case "coin":
				user.Coins = Math.Min(Store.MaxCoins, user.Coins + coupon.Amount);
				data = new { getCoinCount = coupon.Amount, currentCoinCount = user.Coins };
				break;
			default:
				user.Cards[coupon.CardName] = Store.CardCount(user, coupon.CardName) + coupon.Amount;
				data = new {
					chestId = 0,
					resultCardList = new[] { new { cardName = coupon.CardName, cardCount = coupon.Amount } },
					currentCardCountList = new[] { new { card_name = coupon.CardName, card_count = user.Cards[coupon.CardName] } },
				};
				break;
		}
		return new { resultCode = Ok, itemType = coupon.ItemType, resultData = JsonConvert.SerializeObject(data) };
	}

	private object Review(string userId, string message)
	{
		store.Reviews.Add(new Review(userId, message));
		return new { resultCode = Ok };
	}

	private object MapData(int stage, int map)
	{
		string root = server.Options.NoteMapRoot;
		string file = root == null ? null : Path.Combine(root, Math.Max(1, stage).ToString(), Math.Max(1, map) + ".txt");
		if (file == null || !File.Exists(file)) return new { resultCode = RequestError, mapText = "" };
		return new { resultCode = Ok, mapText = File.ReadAllText(file) };
	}

	private object FriendList(User user)
	{
		List<User> friends = user == null ? new List<User>() : user.Friends.Select(store.GetUser).Where(u => u != null).ToList();
		return new {
			resultCode = user == null ? RequestError : Ok,
			friendListData = friends.Select(u => new {
				userId = u.UserId, userName = u.UserName, magPoint = u.MagnetPoint, facebookId = u.FacebookId,
				logIndex = 0L, battleTime = u.LastBattleTime,
			}),
			friendBattleResultList = friends.Select(u => {
				List<string> r = user.RecentResults.TryGetValue(u.UserId, out List<string> list) ? list : new List<string>();
				return new { userId = u.UserId, result1 = r.ElementAtOrDefault(0) ?? "", result2 = r.ElementAtOrDefault(1) ?? "", result3 = r.ElementAtOrDefault(2) ?? "" };
			}),
		};
	}

	private object DeleteFriend(User user, string friendId)
	{
		if (user == null || !user.Friends.Remove(friendId)) return new { resultCode = RequestError };
		store.GetUser(friendId)?.Friends.Remove(user.UserId);
		return new { resultCode = Ok };
	}

	private object Ranking(User user)
	{
		List<User> ranking = store.Ranking();
		int own = user == null ? 0 : ranking.IndexOf(user) + 1;
		return new {
			resultCode = user == null ? RequestError : Ok,
			rankingType = "magpoint",
			rankingUpdatedDate = DateTime.UtcNow.ToString(Store.TimeFormat),
			rankingDataList = ranking.Take(100).Select((u, i) => new { ranking = i + 1, userId = u.UserId, userName = u.UserName, magPoint = u.MagnetPoint, facebookId = u.FacebookId }),
			userRankingData = new { userId = user?.UserId ?? "", userName = user?.UserName ?? "", ranking = own },
		};
	}

	/// <summary>A label naming a revenge costs one revenge ticket; any other label is a friendly match with a friend.</summary>
	private object MatchRequest(User user, User target, string matchLabel)
	{
		if (user == null || target == null || user == target) return CostResult(RequestError, "", 0);
		if (matchLabel.Contains("revenge", StringComparison.OrdinalIgnoreCase))
		{
			store.ApplyTicketReset(user, DateTime.UtcNow);
			if (user.RevengeTickets <= 0) return CostResult(NotEnough, "T", 0);
			user.RevengeTickets--;
			return CostResult(Ok, "T", user.RevengeTickets);
		}
		if (!user.Friends.Contains(target.UserId)) return CostResult(RequestError, "", 0);
		return CostResult(Ok, "", 0);
	}

	private object NoticeList(User user)
	{
		return new {
			resultCode = user == null ? RequestError : Ok,
			noticeList = (user?.Notices ?? new List<Notice>()).Select(n => new { noticeIndex = n.Index, noticeTitle = n.Title, noticeContent = n.Content, regTime = n.RegTime }),
		};
	}
}
