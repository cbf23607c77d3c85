using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameHost;

// Jobs J7 time-sale cards, J8 coin packs and J9 gems: the lobby's shop after a developer login as the seeded u-1001
// (1000 coins, 50 gems, two MagX cards).
public class ShopTests
{
    /// <summary>
    /// A seed runs before login, so the client loads the changed values as its starting state.
    /// </summary>
    static GameHost Lobby(Action<User> seed = null)
    {
        GameHost host = new GameHost();
        Seed(host, seed);
        host.DeveloperLogin("u-1001");
        // The store's products come last, once the billing stand-in has initialised.
        Assert.True(host.RunUntil(() => Rows<ShopPayItem>().Count == 6, 15f), "shop not filled");
        return host;
    }

    static void Seed(GameHost host, Action<User> seed)
    {
        // The seed runs while the store's Sync lock is held; a null seed runs nothing and leaves
        // the seeded user as it is.
        lock (host.Server.Store.Sync)
            seed?.Invoke(host.Server.Store.GetUser("u-1001"));
    }

    static string Text(object o, string field) { return F<Text>(o, field).text; }

    // Each row's fields as shown: texts, and images by their sprite's name.
    static string[] Show<T>(params string[] fields) where T : Component
    {
        // Each row gives one string of its fields joined by spaces; an Image field gives its
        // sprite name, and any other field is read as Text. Row MagX, for example, gives "MagX Lv4
        // 300 ic_coin".
        return Rows<T>().Select(r => string.Join(" ", fields.Select(f => F<object>(r, f) is Image i ? i.sprite.name : Text(r, f)))).ToArray();
    }

    static void Buy<T>(T row) where T : Component { PointerInput.Click(F<Button>(row, "buyButton").gameObject); }

    /// <summary>
    /// Null when no popup panel is open, so waits can poll it with != null.
    /// </summary>
    static string Popup(GameHost host) { return host.Find<Text>("popupPanel/popupText")?.text; }

    /// <summary>
    /// Coin and gem counter texts joined as "coins/gems", such as "1000/50" for the seeded user.
    /// </summary>
    static string Counters(GameHost host) { return host.Find<Text>("LobbyUI/coinText").text + "/" + host.Find<Text>("LobbyUI/gemText").text; }

    static bool Interactable(GameHost host, string button) { return host.Find<Button>(button).interactable; }

    [Fact]
    public void TimeSaleCardsBuyOneThenTenAddingTheCardsAndTakingTheCoins()
    {
        using GameHost host = Lobby(u => u.Coins = 5000);
        Assert.Equal(new[] { "MagX Lv4 300 ic_coin", "Gangsi Lv5 10 ic_gem", "Slime Lv7 150 ic_coin" },
            Show<ShopCard>("cardNameText", "cardLevelText", "cardPriceText", "priceIcon"));

        // Row 2 is Slime at 150 coins. The popup's ten-card price of 1350 is nine times the single
        // price.
        Buy(Rows<ShopCard>()[2]);
        Assert.Equal("Slime 0 150 1350", string.Join(" ", new[] { "titleText", "cardCountText", "cardOneAmountText", "cardTenAmountText" }.Select(f => Text(PopupManager.cardBuyPopup, f))));
        CharacterCard deckCard = Rows<CharacterCard>().First(c => c.CharacterName == "Slime");
        User user = host.Server.Store.GetUser("u-1001");
        // Worked from 5000 coins: one card costs 150, which leaves 4850 and a count of 1. Ten more
        // cost 1350, which leaves 3500 and a count of 11.
        foreach ((string button, string count, string coins) in new[] { ("buyButtonOne", "1", "4850"), ("buyButtonTen", "11", "3500") })
        {
            host.Click("CardBuyPopup/" + button);
            // While the request is pending, the popup's buttons are not interactable; the wait
            // below returns once both are given back.
            Assert.False(Interactable(host, "buyButtonTen"));
            Assert.True(host.RunUntil(() => Interactable(host, "buyButtonOne") && Interactable(host, "buyButtonTen"), 5f));
            Assert.Equal(count, Text(PopupManager.cardBuyPopup, "cardCountText"));
            Assert.Equal("x" + count, Text(deckCard, "cardCountText"));
            Assert.Equal(int.Parse(count), UserData.userCharacterList.Single(c => c.CharacterName == "Slime").CardCount);
            Assert.Equal(coins + "/50", Counters(host));
            // The server's record must agree with the screen, not only the client's copy.
            Assert.Equal((int.Parse(coins), int.Parse(count)), (user.Coins, user.Cards["Slime"]));
            Assert.True(host.Find<Animator>("CardBuyPopup/hoverObjs0").GetCurrentAnimatorStateInfo(0).IsName("BuyCard"));
        }
        // The last web request is the ten-card purchase.
        Assert.Equal("10", host.Server.WebRequests.Last().Fields["buy_count"]);
        // The card animation hides itself when it ends.
        host.RunFor(1.1f);
        Assert.Null(host.Find("CardBuyPopup/hoverObjs0"));
    }

    /// <summary>
    /// Row 1 (Gangsi, 10 gems) bought ten times needs more than the 50 seeded gems. Row 0 (MagX,
    /// 300 coins) bought ten times needs more than the 1000 coins. The other three cases come from
    /// the server's state.
    /// </summary>
    [Theory]
    [InlineData(1, "buyButtonTen", "", "Not enough gems.")]
    [InlineData(0, "buyButtonTen", "", "Not enough coins.")]
    [InlineData(0, "buyButtonOne", "full", "You cannot hold any more of this card.")]
    [InlineData(0, "buyButtonOne", "ended", "The request could not be completed.")]
    [InlineData(0, "buyButtonOne", "broken", "Server error")]
    public void TimeSaleRefusalsShowTheirPopupAndGiveTheButtonsBack(int row, string button, string server, string message)
    {
        using GameHost host = Lobby();
        // After the login: the player's MagX cards are full, the sale is over, or the store's card table is broken.
        Seed(host, u => { if (server == "full") u.Cards["MagX"] = Store.MaxCardCount; if (server == "broken") u.Cards = null; });
        // Emptying the time sales makes the server refuse a sale the client still shows.
        if (server == "ended")
            lock (host.Server.Store.Sync)
                host.Server.Store.TimeSales.Clear();

        Buy(Rows<ShopCard>()[row]);
        host.Click("CardBuyPopup/" + button);
        Assert.True(host.RunUntil(() => Popup(host) != null, 5f));
        Assert.Equal(message, Popup(host));
        // Every refusal must give both buttons back and leave the counters and the store at the
        // seeded 1000/50.
        Assert.True(Interactable(host, "buyButtonOne") && Interactable(host, "buyButtonTen"));
        User user = host.Server.Store.GetUser("u-1001");
        Assert.Equal("1000/50", Counters(host));
        Assert.Equal((1000, 50), (user.Coins, user.Gems));
    }

    [Fact]
    public void CoinPacksBuyOneFlyingCoinsThenRefreshingTheCounters()
    {
        using GameHost host = Lobby();
        Assert.Equal(new[] { "Handful of Coins 500 10 coin1", "Bag of Coins 1200 20 coin3", "Chest of Coins 3500 50 coin4", "Mountain of Coins 8000 100 coin6" },
            Show<ShopCoin>("itemNameText", "itemAmountText", "itemPriceText", "itemImage"));

        // Row 1 is the Bag of Coins, which gives 1200 coins for 20 gems.
        Buy(Rows<ShopCoin>()[1]);
        CoinBuyPopup popup = PopupManager.coinBuyPopup;
        Assert.Equal("Bag of Coins 20 coin3", Text(popup, "titleText") + " " + Text(popup, "priceText") + " " + F<Image>(popup, "coinImage").sprite.name);
        host.Click("CoinBuyPopup/buyButton");
        // A pending request keeps the popup open.
        host.Click("CoinBuyPopup/cancleButton");
        Assert.True(popup.gameObject.activeSelf);

        List<GameObject> coins = F<List<GameObject>>(popup, "coins");
        Assert.True(host.RunUntil(() => coins.Count(c => c.activeSelf) == 10, 5f), "no coins fly");
        // The counters keep the old values while the coins fly. They change only once the buy
        // button comes back.
        Assert.Equal("1000/50", Counters(host));
        Assert.True(host.RunUntil(() => Interactable(host, "CoinBuyPopup/buyButton"), 5f));
        // 1000 + 1200 coins and 50 - 20 gems.
        Assert.Equal("2200/30", Counters(host));
        Assert.DoesNotContain(coins, c => c.activeSelf);
        User user = host.Server.Store.GetUser("u-1001");
        Assert.Equal((2200, 30), (user.Coins, user.Gems));

        // With no request pending, cancel closes the popup.
        host.Click("CoinBuyPopup/cancleButton");
        Assert.False(popup.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(5, 1000, "Not enough gems.")]
    [InlineData(50, Store.MaxCoins, "You cannot hold any more coins.")]
    public void CoinPackRefusalsShowTheirPopupAndGiveTheButtonBack(int gems, int coins, string message)
    {
        using GameHost host = Lobby();
        // Five gems is below the Handful's price of 10. Coins already at Store.MaxCoins can't take
        // the pack's 500 more.
        Seed(host, u => (u.Gems, u.Coins) = (gems, coins));

        Buy(Rows<ShopCoin>()[0]);
        host.Click("CoinBuyPopup/buyButton");
        Assert.True(host.RunUntil(() => Popup(host) != null, 5f));
        Assert.Equal(message, Popup(host));
        Assert.True(Interactable(host, "CoinBuyPopup/buyButton"));
        User user = host.Server.Store.GetUser("u-1001");
        Assert.Equal((coins, gems), (user.Coins, user.Gems));
        host.Click("CoinBuyPopup/cancleButton");
        Assert.False(PopupManager.coinBuyPopup.gameObject.activeSelf);
    }

    [Fact]
    public void GemPacksAskFirstAndTheUnpaidBillingAddsNoGems()
    {
        // Log lines are collected to check the price reported at billing initialisation; the
        // finally below unsubscribes so later tests don't add to this list.
        List<string> logged = new List<string>();
        Debug.Logged += logged.Add;
        try
        {
            using GameHost host = Lobby();
            // In_App_Test's one product and its price.
            Assert.Contains("[Log] 0.99", logged);
            Assert.Equal(new[] { "Buy gems (40) 40 30元 gem1", "Popular (140) 140 150元 gem4", "Best value (300) 300 300元 gem6",
                "shop.gem01 40 $0.99 gem1", "shop.gem02 140 $4.99 gem4", "shop.gem03 300 $9.99 gem6" },
                Show<ShopPayItem>("itemNameText", "itemAmountText", "itemPriceText", "itemImage"));

            // MyCard asks first; "No" sends nothing.
            Buy(Rows<ShopPayItem>()[1]);
            Assert.Equal("Popular (140)\nGo on with the purchase?", Popup(host));
            // twoBtn is the "No" answer: the popup closes and no request is made.
            host.Click("popupPanel/twoBtn");
            Assert.Null(Popup(host));
            Buy(Rows<ShopPayItem>()[1]);
            host.Click("popupPanel/oneBtn");
            Assert.True(host.RunUntil(() => Popup(host) != null, 5f));
            // Only one authorisation request reached the server, from the accepted second press.
            WebRequest auth = host.Server.WebRequests.Single(r => r.Path == "/shop/mycardAuth");
            // The 150 元 price goes out as amount 150 in TWD.
            Assert.Equal(("150", "TWD"), (auth.Fields["amount"], auth.Fields["currency"]));
            Assert.Equal("Please try again later.", Popup(host));
            host.Click("popupPanel/oneBtn");

            // The store's product goes to the billing stand-in.
            Buy(Rows<ShopPayItem>()[5]);
            Assert.True(host.RunUntil(() => Popup(host) != null, 5f));
            Assert.Equal("Please try again later.", Popup(host));

            // Neither path reaches the gem grant, so the gems stay at 50 both on screen and in the
            // store.
            Assert.DoesNotContain(host.Server.WebRequests, r => r.Path == "/shop/buyGem");
            Assert.Equal(50, host.Server.Store.GetUser("u-1001").Gems);
            Assert.Equal("1000/50", Counters(host));
        }
        finally
        {
            // Without this, the handler would keep adding to the list after this test.
            Debug.Logged -= logged.Add;
        }
    }
}
