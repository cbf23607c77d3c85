// Stand-in of the game's web/matching/battle servers: the in-memory store behind them.
namespace StandInServer;

/// <summary>One player account. Read or change it only while holding Store.Sync.</summary>
public sealed class User
{
	public string UserId;
	public string OsId;
	public string UserName;
	public string FacebookId = "";
	public string RegTime;
	public int Level = 1;
	public int MagnetPoint;
	public int Coins;
	public int Gems;
	public int Maps;
	public int RevengePoint;
	public int RevengeTickets = 5;
	public DateTime NextTicketReset;
	public Dictionary<string, int> Cards = new Dictionary<string, int>();
	public string[] Deck = new string[3];
	/// <summary>Chest id per inventory slot (slot index = array index + 1); 0 = empty slot.</summary>
	public int[] Chests = new int[4];
	public string[] ChestRegTimes = { "", "", "", "" };
	public List<string> Friends = new List<string>();
	public List<Notice> Notices = new List<Notice>();
	public HashSet<string> UsedCoupons = new HashSet<string>();
	/// <summary>Latest battle results against each human opponent, newest first: "W", "L" or "D".</summary>
	public Dictionary<string, List<string>> RecentResults = new Dictionary<string, List<string>>();
	public string LastBattleTime = "";
}

public sealed class Notice
{
	public int Index;
	public string Title;
	public string Content;
	public string RegTime;
}

/// <summary>A coupon reward: ItemType "gem", "coin" or "card" (CardName, Amount copies).</summary>
public sealed class Coupon
{
	public string ItemType;
	public int Amount;
	public string CardName;
}

public sealed class TimeSale
{
	public string Date;
	public List<TimeSaleItem> Items = new List<TimeSaleItem>();
}

public sealed class TimeSaleItem
{
	public int Index;
	public string CardName;
	/// <summary>"C" coins or "G" gems.</summary>
	public string PriceType;
	public int PricePerCount;
	public int Price;
}

public sealed class ShopItem
{
	public string ItemId;
	public string ItemType;
	/// <summary>UI text key.</summary>
	public string ItemName;
	/// <summary>"G" gems or "C" coins.</summary>
	public string PayType;
	public int Price;
	public int Amount;
}

public sealed class MyCardItem
{
	public string Amount;
	public string Currency;
	public string GemCount;
}

public sealed class ChestKind
{
	public int ChestId;
	/// <summary>UI text key.</summary>
	public string ChestName;
	public int GetCard;
	public int UnlockTime;
}

public sealed class AiOpponent
{
	public string Name;
	public int Point;
	public string[] Cards;
}

public sealed record Review(string UserId, string Message);

public sealed record MyCardTrade(string UserId, string Amount, string Currency, string AuthCode, string TradeSeq);

/// <summary>
/// Users and the catalogue the servers hand out. Every member is guarded by Sync; tests lock it
/// too when they read or seed.
/// </summary>
public sealed class Store
{
	public const int MaxMaps = 20;
	public const int MaxCoins = 9999999;
	public const int MaxCardCount = 1000;
	public const int MaxTickets = 5;
	public const int GemsPerMap = 3;
	public static readonly string[] CharacterIds =
		{ "EnGoon", "EsYang", "MagSilver", "kaurkaas", "BullKuku", "MagX", "Gangsi", "RussianWrestler", "Slime" };
	public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

	public readonly object Sync = new object();
	public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
	public readonly Dictionary<string, Coupon> Coupons = new Dictionary<string, Coupon>(StringComparer.OrdinalIgnoreCase);
	public readonly List<TimeSale> TimeSales = new List<TimeSale>();
	public readonly List<ShopItem> ShopItems = new List<ShopItem>();
	public readonly List<MyCardItem> MyCardItems = new List<MyCardItem>();
	public readonly List<ChestKind> ChestKinds = new List<ChestKind>();
	public readonly List<AiOpponent> AiPool = new List<AiOpponent>();
	/// <summary>Store product id → gems granted by /shop/buyGem.</summary>
	public readonly Dictionary<string, int> GemProducts = new Dictionary<string, int>();
	public readonly List<Review> Reviews = new List<Review>();
	public readonly List<MyCardTrade> MyCardTrades = new List<MyCardTrade>();
	public readonly HashSet<string> UsedReceipts = new HashSet<string>();

	private readonly int ticketResetHour;
	private int nextUserNumber = 1001;

	public Store(int ticketResetHourUtc = 0)
	{
		ticketResetHour = ticketResetHourUtc;
		DateTime now = DateTime.UtcNow;
		string saleEnd = now.Date.AddDays(1).AddHours(ticketResetHour).ToString(TimeFormat);

		TimeSales.Add(new TimeSale {
			Date = saleEnd,
			Items = {
				new TimeSaleItem { Index = 1, CardName = "MagX", PriceType = "C", PricePerCount = 1, Price = 300 },
				new TimeSaleItem { Index = 2, CardName = "Gangsi", PriceType = "G", PricePerCount = 1, Price = 10 },
				new TimeSaleItem { Index = 3, CardName = "Slime", PriceType = "C", PricePerCount = 1, Price = 150 },
			}
		});

		ShopItems.Add(new ShopItem { ItemId = "1", ItemType = "coin", ItemName = "shop_coin_pack_1", PayType = "G", Price = 10, Amount = 500 });
		ShopItems.Add(new ShopItem { ItemId = "2", ItemType = "coin", ItemName = "shop_coin_pack_2", PayType = "G", Price = 20, Amount = 1200 });
		ShopItems.Add(new ShopItem { ItemId = "3", ItemType = "coin", ItemName = "shop_coin_pack_3", PayType = "G", Price = 50, Amount = 3500 });
		ShopItems.Add(new ShopItem { ItemId = "4", ItemType = "coin", ItemName = "shop_coin_pack_4", PayType = "G", Price = 100, Amount = 8000 });

		MyCardItems.Add(new MyCardItem { Amount = "30", Currency = "TWD", GemCount = "40" });
		MyCardItems.Add(new MyCardItem { Amount = "150", Currency = "TWD", GemCount = "140" });
		MyCardItems.Add(new MyCardItem { Amount = "300", Currency = "TWD", GemCount = "300" });

		GemProducts.Add("shop.gem01", 40);
		GemProducts.Add("shop.gem02", 140);
		GemProducts.Add("shop.gem03", 300);

		ChestKinds.Add(new ChestKind { ChestId = 1, ChestName = "treasure_chest", GetCard = 2, UnlockTime = 900 });
		ChestKinds.Add(new ChestKind { ChestId = 2, ChestName = "machine_chest", GetCard = 4, UnlockTime = 3600 });
		ChestKinds.Add(new ChestKind { ChestId = 3, ChestName = "pirate_treasure", GetCard = 6, UnlockTime = 10800 });
		ChestKinds.Add(new ChestKind { ChestId = 4, ChestName = "treasure_of_volcano_island", GetCard = 10, UnlockTime = 28800 });

		Coupons.Add("GEM100", new Coupon { ItemType = "gem", Amount = 100 });
		Coupons.Add("COIN500", new Coupon { ItemType = "coin", Amount = 500 });
		Coupons.Add("CARD1", new Coupon { ItemType = "card", Amount = 1, CardName = "MagX" });

		AiPool.Add(new AiOpponent { Name = "RookieBot", Point = 50, Cards = new[] { "EnGoon", "Slime", "BullKuku" } });
		AiPool.Add(new AiOpponent { Name = "IronBot", Point = 250, Cards = new[] { "MagX", "Gangsi", "RussianWrestler" } });
		AiPool.Add(new AiOpponent { Name = "SilverBot", Point = 600, Cards = new[] { "MagSilver", "kaurkaas", "EsYang" } });

		User seed = CreateUser("seed-player", "SeedPlayer");
		seed.MagnetPoint = 120;
		seed.Level = LevelFor(seed.MagnetPoint);
		seed.Cards["MagX"] = 2;
		seed.Chests[0] = 1;
		seed.ChestRegTimes[0] = now.ToString(TimeFormat);
		User rival = CreateUser("seed-rival", "RivalPlayer");
		rival.MagnetPoint = 340;
		rival.Level = LevelFor(rival.MagnetPoint);
		User friend = CreateUser("seed-friend", "FriendPlayer");
		friend.MagnetPoint = 60;
		User stranger = CreateUser("seed-stranger", "StrangerPlayer");
		stranger.MagnetPoint = 200;
		stranger.Level = LevelFor(stranger.MagnetPoint);
		MakeFriends(seed, rival);
		MakeFriends(seed, friend);
		seed.RecentResults[rival.UserId] = new List<string> { "W", "L" };
		rival.RecentResults[seed.UserId] = new List<string> { "L", "W" };
		AddNotice(seed, "Season open", "The new battle season has started.");
	}

	/// <summary>A new account with the starting goods and deck. Call while holding Sync.</summary>
	public User CreateUser(string osId, string userName)
	{
		User user = new User {
			UserId = "u-" + nextUserNumber++,
			OsId = osId,
			UserName = userName,
			RegTime = DateTime.UtcNow.ToString(TimeFormat),
			Coins = 1000,
			Gems = 50,
			Maps = 10,
			Deck = new[] { "EnGoon", "EsYang", "MagSilver" },
			NextTicketReset = NextResetAfter(DateTime.UtcNow),
		};
		foreach (string card in user.Deck)
			user.Cards[card] = 1;
		Users.Add(user.UserId, user);
		AddNotice(user, "Welcome", "Welcome to the battle! Your starting cards are in your deck.");
		return user;
	}

	public User GetUser(string userId)
	{
		return userId != null && Users.TryGetValue(userId, out User user) ? user : null;
	}

	public User FindByOsId(string osId)
	{
		return Users.Values.FirstOrDefault(u => u.OsId == osId);
	}

	public User FindByName(string userName)
	{
		return Users.Values.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
	}

	public void MakeFriends(User a, User b)
	{
		if (!a.Friends.Contains(b.UserId)) a.Friends.Add(b.UserId);
		if (!b.Friends.Contains(a.UserId)) b.Friends.Add(a.UserId);
	}

	public void AddNotice(User user, string title, string content)
	{
		user.Notices.Add(new Notice { Index = user.Notices.Count + 1, Title = title, Content = content, RegTime = DateTime.UtcNow.ToString(TimeFormat) });
	}

	/// <summary>Users by magnet points, highest first (ties by name).</summary>
	public List<User> Ranking()
	{
		return Users.Values.OrderByDescending(u => u.MagnetPoint).ThenBy(u => u.UserName, StringComparer.Ordinal).ToList();
	}

	/// <summary>Refills the revenge tickets once the daily reset time has passed.</summary>
	public void ApplyTicketReset(User user, DateTime nowUtc)
	{
		if (nowUtc >= user.NextTicketReset)
		{
			user.RevengeTickets = MaxTickets;
			user.NextTicketReset = NextResetAfter(nowUtc);
		}
	}

	public DateTime NextResetAfter(DateTime nowUtc)
	{
		DateTime next = nowUtc.Date.AddHours(ticketResetHour);
		return next > nowUtc ? next : next.AddDays(1);
	}

	/// <summary>The computer opponent whose points are nearest to the player's.</summary>
	public AiOpponent PickAi(int point)
	{
		return AiPool.OrderBy(a => Math.Abs(a.Point - point)).First();
	}

	public static int LevelFor(int magnetPoint)
	{
		return 1 + Math.Max(0, magnetPoint) / 100;
	}

	public static int CardCount(User user, string cardName)
	{
		return user.Cards.TryGetValue(cardName, out int count) ? count : 0;
	}
}
