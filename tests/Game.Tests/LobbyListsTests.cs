using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameHost;

// Jobs J10 deck, J11 friends, J12 ranking and J13 mailbox: the lobby's panels after a developer login as the seeded u-1001.
public class LobbyListsTests
{
    /// <summary>
    /// Seeding runs under the Store's Sync lock and before the login, so the lobby's first fetch
    /// already sees the seeded data. The wait ends once 4 ranking rows and 2 friend rows exist,
    /// failing after 15 s. About five more 20 ms frames then run before the host is returned, and
    /// the caller disposes it.
    /// </summary>
    static GameHost Lobby(Action<StandInServer.Store> seed = null)
    {
        GameHost host = new GameHost();
        if (seed != null)
            lock (host.Server.Store.Sync)
                seed(host.Server.Store);
        host.DeveloperLogin("u-1001");
        Assert.True(host.RunUntil(() => Rows<RankingDataChanger>().Count == 4 && Rows<FriendListDataChanger>().Count == 2, 15f), "lobby lists not loaded");
        host.RunFor(0.1f);
        return host;
    }

    /// <summary>
    /// Matches on CharacterName among active cloned cards; First throws when no card has that name,
    /// so a missing card fails the test at the lookup.
    /// </summary>
    static CharacterCard Card(string id) { return Rows<CharacterCard>().First(c => c.CharacterName == id); }

    static CharacterSelectManager Deck { get { return CharacterSelectManager.Instance; } }

    /// <summary>
    /// Slots are 0-based here and use the same index as UserData.userEnterCharacterNameArray: slot
    /// 1 is the second entry of the private deckCards array.
    /// </summary>
    static string Shown(int slot) { return F<Text>(F<CharacterCard[]>(Deck, "deckCards")[slot], "cardName").text; }

    // The 3-D preview showing in slot 1..3.
    static string Preview(int position)
    {
        // Positions are 1-based, so deck slot 0 maps to characterViewPos1; after MagX goes to slot
        // 1 the test expects it under Preview(2).
        Transform pos = F<Transform>(F<SettingCharacterModel>(Deck, "characterModel"), "characterViewPos" + position);
        // Joins the names of the active children in child order, so an empty string means no model
        // is shown and two names mean two models are active at once.
        return string.Join(",", Enumerable.Range(0, pos.childCount).Select(pos.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name));
    }

    /// <summary>
    /// The seeded deck is EnGoon, EsYang, MagSilver; MagX is owned twice, while unowned Gangsi
    /// shows a hidden count and a card image with a material set.
    /// </summary>
    [Fact]
    public void DeckListsCardsAndTapAttendDragAndInfoChangeTheDeck()
    {
        using GameHost host = Lobby();
        Assert.Equal(13, Rows<CharacterCard>().Count);
        Assert.Equal("x2", F<Text>(Card("MagX"), "cardCountText").text);
        Assert.False(F<Text>(Card("Gangsi"), "cardCountText").enabled);
        Assert.NotNull(F<Image>(Card("Gangsi"), "cardImage").material);
        Assert.Equal(new[] { "EnGoon", "EsYang", "MagSilver" }, Enumerable.Range(0, 3).Select(Shown));
        Assert.Equal("CharacterView_engoon", Preview(1));

        // Tap, attend, then a slot.
        PointerInput.Click(Card("MagX").gameObject);
        host.RunFor(0.1f);
        host.Click("CardSelectedUI/attendBtn");
        host.Click("Deck/Slot1");
        // Slot1 is index 1, so MagX replaces EsYang and its preview appears at position 2.
        Assert.Equal("MagX", UserData.userEnterCharacterNameArray[1]);
        Assert.Equal("MagX", Shown(1));
        Assert.Equal("CharacterView_magx", Preview(2));

        // A selected card dragged onto a deck card swaps with it.
        PointerInput.Click(Card("EnGoon").gameObject);
        // EnGoon sits at index 0 and DeckCard2 holds index 2 (MagSilver), so the two trade places:
        // EnGoon, MagX, MagSilver becomes MagSilver, MagX, EnGoon, and both previews follow.
        PointerInput.Drag(Card("EnGoon").gameObject, host.Find("DeckCard2"), Vector2.zero);
        Assert.Equal(new[] { "MagSilver", "MagX", "EnGoon" }, UserData.userEnterCharacterNameArray);
        Assert.Equal("CharacterView_magsilver", Preview(1));
        Assert.Equal("CharacterView_engoon", Preview(3));

        PointerInput.Click(Card("Slime").gameObject);
        host.Click("CardSelectedUI/infoButton");
        Assert.Equal("Slime", host.Find<Text>("CharacterInfoPopup/nameText").text);
    }

    [Fact]
    public void DragIsOneAtATimeAndADropOnNothingPutsTheCardBack()
    {
        using GameHost host = Lobby();
        CharacterCard engoon = Card("EnGoon"), magX = Card("MagX");
        Vector3 start = engoon.transform.localPosition;
        PointerInput.Click(engoon.gameObject);
        // The drag is opened by calling OnBeginDrag and OnDrag directly, so it stays in progress
        // while other input is tried. OnEndDrag later closes it over coinText, which is not a deck
        // target.
        CardDragHandler handler = engoon.GetComponent<CardDragHandler>();
        handler.OnBeginDrag(new PointerEventData());
        handler.OnDrag(new PointerEventData { position = new Vector2(100f, 100f) });

        // While EnGoon is dragged another card can be neither selected nor dragged.
        PointerInput.Click(magX.gameObject);
        PointerInput.Drag(magX.gameObject, host.Find("Deck/Slot0"), Vector2.zero);
        // Neither the click nor the drag on MagX took effect: no selection UI is shown and slot 0
        // still holds EnGoon.
        Assert.Null(host.Find("CardSelectedUI"));
        Assert.Equal("EnGoon", UserData.userEnterCharacterNameArray[0]);

        handler.OnEndDrag(new PointerEventData { pointerEnter = host.Find("LobbyUI/coinText") });
        // A drop on a non-target puts the card back at its local position from before the drag and
        // leaves all three deck entries as they were.
        Assert.Equal(start, engoon.transform.localPosition);
        Assert.Equal(new[] { "EnGoon", "EsYang", "MagSilver" }, UserData.userEnterCharacterNameArray);
    }

    [Fact]
    public void ACardBoughtForTheFirstTimeTurnsFromGrayToOwned()
    {
        using GameHost host = Lobby();
        CharacterCard gangsi = Card("Gangsi");
        // Gangsi is bought from its shop row and the purchase goes through the server, so IsHave
        // is polled for up to 5 s. Ownership then shows as a visible x1 count and the image's
        // material cleared, matching a count of 1 in the Store.
        PointerInput.Click(F<Button>(Rows<ShopCard>().First(s => F<Text>(s, "cardNameText").text == "Gangsi"), "buyButton").gameObject);
        host.Click("CardBuyPopup/buyButtonOne");

        Assert.True(host.RunUntil(() => gangsi.IsHave, 5f));
        Assert.True(F<Text>(gangsi, "cardCountText").enabled);
        Assert.Equal("x1", F<Text>(gangsi, "cardCountText").text);
        Assert.Null(F<Image>(gangsi, "cardImage").material);
        Assert.Equal(1, host.Server.Store.GetUser("u-1001").Cards["Gangsi"]);
    }

    [Fact]
    public void FriendRowsOpenOneAddOnPanelDeleteOnTheServerAndStartAFriendlyMatch()
    {
        using GameHost host = Lobby();
        List<FriendListDataChanger> rows = Rows<FriendListDataChanger>();
        // Rows come as RivalPlayer (u-1002), then FriendPlayer. Only recent-result texts that are
        // active are compared. FriendPlayer has no results, so it shows the empty panel and the
        // default profile sprite.
        Assert.Equal(new[] { "RivalPlayer", "FriendPlayer" }, rows.Select(r => F<Text>(r, "friendNameText").text));
        Assert.Equal("340", F<Text>(rows[0], "magPointText").text);
        Assert.Equal(new[] { "W", "L" }, F<List<Text>>(rows[0], "latelyResultTextList").Where(t => t.gameObject.activeInHierarchy).Select(t => t.text));
        Assert.True(F<GameObject>(rows[1], "latelyResultEmptyPanel").activeSelf);
        Assert.Equal(Social_Manager.Instance.facebookDefaultProfileSprite, F<Image>(rows[1], "facebookProfileImage").sprite);

        PointerInput.Click(rows[0].gameObject);
        PointerInput.Click(rows[1].gameObject);
        // Tapping the second row closes the first row's add-on panel. Only FriendPlayer's panel is
        // open, which the delete popup's user name confirms.
        Assert.Equal(new[] { false, true }, rows.Select(r => F<GameObject>(r, "addOnPanel").activeSelf));

        host.Click("FriendRow(Clone)/addOnPanel/deleteFriendButton");
        Assert.Equal("FriendPlayer", host.Find<Text>("SocialPopup/popupPanel/userNameText").text);
        host.Click("SocialPopup/popupPanel/yesButton");
        // The row goes away only after the server answers, and the Store no longer lists u-1003,
        // FriendPlayer's id.
        Assert.True(host.RunUntil(() => Rows<FriendListDataChanger>().Count == 1, 5f));
        Assert.DoesNotContain("u-1003", host.Server.Store.GetUser("u-1001").Friends);

        // A friendly match needs the matching link, so the test first waits for CONNECT. rows[0]
        // is still the RivalPlayer row, and its request carries battle_type F with that friend's
        // id.
        Assert.True(host.RunUntil(() => host.Server.MatchingReceived.Any(l => l.Contains("\"protocol\":\"CONNECT\"")), 10f));
        PointerInput.Click(rows[0].gameObject);
        host.Click("FriendRow(Clone)/addOnPanel/friendShipBattleButton");
        Assert.True(host.RunUntil(() => host.Server.MatchingReceived.Any(l => l.Contains("\"battle_type\":\"F\"") && l.Contains("\"opponent_id\":\"u-1002\"")), 5f));
    }

    [Fact]
    public void AFriendlyMatchToSomeoneNoLongerAFriendIsRefusedWithTheReason()
    {
        using GameHost host = Lobby();
        // The friendship is removed only on the server, so the client still offers the match. The
        // test expects the refusal text in a popup and no F battle on the matching link.
        lock (host.Server.Store.Sync)
            host.Server.Store.GetUser("u-1001").Friends.Remove("u-1002");
        PointerInput.Click(Rows<FriendListDataChanger>()[0].gameObject);
        host.Click("FriendRow(Clone)/addOnPanel/friendShipBattleButton");

        Assert.True(host.RunUntil(() => host.Find<Text>("PopupMenu/popupPanel/popupText") != null, 5f));
        Assert.Equal("The request could not be completed.", host.Find<Text>("PopupMenu/popupPanel/popupText").text);
        Assert.DoesNotContain(host.Server.MatchingReceived, l => l.Contains("\"battle_type\":\"F\""));
    }

    [Fact]
    public void RankingShowsMedalsOnlyForPlacesOneToThreeAndTheDefaultPictureWithoutFacebook()
    {
        using GameHost host = Lobby(store => store.GetUser("u-1004").FacebookId = "fb-1004");
        // The seed gives u-1004 a Facebook id, which the checks below tie to StrangerPlayer in
        // place 2. Places 1 to 3 show medal sprites rankingMedal1 to 3 and hide the rank text;
        // place 4 hides the image and shows "Rank 4".
        List<RankingDataChanger> rows = Rows<RankingDataChanger>();
        Assert.Equal(new[] { "RivalPlayer", "StrangerPlayer", "SeedPlayer", "FriendPlayer" }, rows.Select(r => F<Text>(r, "userNameText").text));
        Assert.Equal(new[] { "rankingMedal1", "rankingMedal2", "rankingMedal3", null },
            rows.Select(r => F<Image>(r, "rankingImage")).Select(i => i.gameObject.activeSelf ? i.sprite.name : null));
        Assert.Equal(new[] { false, false, false, true }, rows.Select(r => F<Text>(r, "rankingText").gameObject.activeSelf));
        Assert.Equal("Rank 4", F<Text>(rows[3], "rankingText").text);

        // Only StrangerPlayer has a Facebook id.
        Assert.True(host.RunUntil(() => F<Image>(rows[1], "facebookProfileImage").sprite != Social_Manager.Instance.facebookDefaultProfileSprite, 5f));
        // StrangerPlayer's picture replaces the default some frames later, so it is polled. The
        // other three rows keep the sprite named facebookDefaultProfile.
        Assert.All(new[] { rows[0], rows[2], rows[3] }, r => Assert.Equal("facebookDefaultProfile", F<Image>(r, "facebookProfileImage").sprite.name));
    }

    [Fact]
    public void MailboxListsNoticesAndATapShowsItsDetail()
    {
        using GameHost host = Lobby();
        host.Click("LobbyUI/mailButton");
        // Mail rows are loaded only after the mailbox opens, so the test waits for 2 rows plus a
        // few extra frames before reading titles.
        Assert.True(host.RunUntil(() => Rows<MailDataChanger>().Count == 2, 5f));
        host.RunFor(0.1f);
        Assert.Equal(new[] { "Welcome", "Season open" }, Rows<MailDataChanger>().Select(r => F<Text>(r, "mailTitleText").text));
        // The date text must have the full yyyy-MM-dd HH:mm:ss shape, with every field
        // zero-padded.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", F<Text>(Rows<MailDataChanger>()[1], "mailDateText").text);

        PointerInput.Click(Rows<MailDataChanger>()[1].gameObject);
        Assert.Equal("Season open", host.Find<Text>("mailSubPopup/mailSubTitleText").text);
        Assert.Equal("The new battle season has started.", host.Find<Text>("mailSubPopup/mailSubContentText").text);
        host.Click("mailSubPopup/mailSubCloseButton");
        Assert.Null(host.Find("MailBox/mailSubPopup"));
    }
}
