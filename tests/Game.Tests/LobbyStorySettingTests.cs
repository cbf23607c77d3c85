using Facebook.Unity;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The lobby's story map (J6), settings with coupons (J5) and the review request (J14), after a developer login.
public class LobbyStorySettingTests
{
    const string Id = "u-1001";

    // Logs the seeded account in through TempIntro; `seed` runs first, on the stored user (and may set PlayerPrefs).
    static GameHost Lobby(Action<User> seed = null)
    {
        GameHost host = new GameHost();
        lock (host.Server.Store.Sync)
            seed?.Invoke(host.Server.Store.GetUser(Id));
        // Matching (the story match too) can start once the lobby's link has said CONNECT.
        host.EnterLobby(Id);
        // If the lobby never loaded, Find returns null and the null-conditional makes the
        // comparison false, so the assertion fails with its message instead of throwing.
        Assert.True(host.Find<Text>("LobbyUI/coinText")?.text.Length > 0, "lobby not reached");
        return host;
    }

    static string Ui(string key) { return Local_UGUI_Text.language_ui_text[key]; }

    /// <summary>
    /// Null when no object by that name exists, so RunUntil conditions comparing it with a string
    /// stay false until the object appears.
    /// </summary>
    static string Text(GameHost host, string name) { return host.Find<Text>(name)?.text; }

    static User Stored(GameHost host) { lock (host.Server.Store.Sync) return host.Server.Store.GetUser(Id); }

    /// <summary>
    /// True once the server has recorded any web request to exactly this path.
    /// </summary>
    static bool Sent(GameHost host, string path) { return host.Server.WebRequests.Any(r => r.Path == path); }

    [Fact]
    public void StoryMapUnlocksByLevelAdRewardsAMapAndAStageSpendsMapsForAStoryMatch()
    {
        using GameHost host = Lobby();
        // Level 2: stages of level 1 and 2 are open, level 3 is locked.
        Text storyCount = GameHost.F<Text>(host.Find<UI_Lobby_Story>("Story"), "mapCountText");
        // The seeded user has 10 of 20 maps, and stage 1 costs 2 of them.
        Assert.Equal("10/20", storyCount.text);
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => host.Find<Button>("StoryStage" + i + "/storyButton").enabled));
        Assert.Equal("x2", Text(host, "StoryStage1/needCountText"));

        // The ad adds 1 map, so 10/20 becomes 11/20 in both the lobby bar and the story panel; the
        // reward popup then closes by itself within 3 s.
        host.Click("Story/adsButton");
        Assert.True(host.RunUntil(() => Text(host, "rewardPopupObj/itemImage/itemText") == "1", 5f), "no map reward shown");
        Assert.Equal(("11/20", "11/20"), (Text(host, "LobbyUI/mapText"), storyCount.text));
        Assert.True(host.RunUntil(() => host.Find("RewardPopup/rewardPopupObj") == null, 3f), "reward popup stays");

        // The confirm popup shows the cost of 2. Accepting spends it, so 11 maps become 9 both on
        // the server and in UserData. The match then starts as an AI story match (aiFlag A,
        // battle_type S) after a session check.
        host.Click("StoryStage1/storyButton");
        Assert.Equal(Ui("story_start_check") + "\n", Text(host, "popupPanel/popupText"));
        Assert.Equal("2", Text(host, "popupPanel/subText"));
        host.Click("popupPanel/oneBtn");
        Assert.True(host.RunUntil(() => Text(host, "popupPanel/popupText") == Ui("match_find_ai"), 5f), "no story matching popup");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "03_StoryScene", 15f), "story match not started");
        Assert.Equal("A", GameData.matchData.aiFlag);
        Assert.Equal(9, Stored(host).Maps);
        Assert.Equal(9, UserData.userInfo.MapCount);
        Assert.True(Sent(host, "/account/checkSession"));
        Assert.Contains(host.Server.MatchingReceived, l => l.Contains("\"battle_type\":\"S\""));
    }

    // Too few maps: the stage is offered for three gems a map; too few gems: the popup says so.
    [Theory]
    [InlineData(50, true)]
    [InlineData(5, false)]
    public void TooFewMapsOffersGemsAndTooFewGemsIsRefused(int gems, bool enough)
    {
        using GameHost host = Lobby(u => { u.Maps = 1; u.Gems = gems; });
        // With 1 map against a cost of 2, the offer is 6 gems: three per map for the stage's whole
        // cost. With 50 gems the match starts, gems drop to 44 and maps stay at 1. With 5 gems
        // nothing is spent.
        host.Click("StoryStage1/storyButton");
        host.Click("popupPanel/oneBtn");
        Assert.True(host.RunUntil(() => Text(host, "popupPanel/popupText") == Ui("map_need") + "\n", 5f), "no gem offer");
        Assert.Equal("6", Text(host, "popupPanel/subText"));
        host.Click("popupPanel/oneBtn");
        if (enough)
        {
            Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "03_StoryScene", 15f), "story match not started");
            Assert.Equal((1, 44), (Stored(host).Maps, Stored(host).Gems));
        }
        else
        {
            Assert.True(host.RunUntil(() => Text(host, "popupPanel/popupText") == Ui("gem_need"), 5f), "no gem notice");
            Assert.Equal((1, 5), (Stored(host).Maps, Stored(host).Gems));
        }
    }

    [Fact]
    public void LevelUpUnlocksTheNewLevelsStageAndSavesAttainLevel()
    {
        // Not Lobby(): the unlock runs from the lobby's start, before its matching link need be up.
        using GameHost host = new GameHost();
        // AttainLevel 1 is below the user's level, so stage 1 is first shown locked. It must
        // unlock within 2 s, play the StageButton animator state, and save AttainLevel as 2.
        PlayerPrefs.SetInt("AttainLevel", 1);
        host.DeveloperLogin(Id);
        Button stage = null;
        // stage is assigned inside the condition so the following checks use the same button once
        // it exists.
        Assert.True(host.RunUntil(() => (stage = host.Find<Button>("StoryStage1/storyButton")) != null && !stage.enabled, 15f), "stage not locked for its unlock");
        Assert.True(host.RunUntil(() => stage.enabled, 2f), "stage not unlocked");
        Assert.True(host.Find<Animator>("StoryStage1/unLockAnim").GetCurrentAnimatorStateInfo(0).IsName("StageButton"));
        Assert.True(host.RunUntil(() => PlayerPrefs.GetInt("AttainLevel") == 2, 2f), "AttainLevel not saved");
    }

    [Fact]
    public void SettingsRestoreAndSaveVolumesLinkFacebookRestoreNothingAndOpenPages()
    {
        using GameHost host = Lobby(u => { PlayerPrefs.SetInt("difficulty", 1); PlayerPrefs.SetFloat("backvol", 0.5f); });
        // The seed set difficulty and backvol but not effectvol, so the effect slider shows 0.8
        // while the background slider shows the stored 0.5.
        host.Click("settingButton");
        host.RunFor(0.1f);
        Assert.Equal(1, host.Find<Dropdown>("Setting/difficulty").value);
        host.Find<Dropdown>("Setting/difficulty").value = 2;
        Assert.Equal((0.8f, 0.5f), (host.Find<Slider>("effectSlider").value, host.Find<Slider>("backGroundSlider").value));
        // The slider drives the effect AudioSource immediately; the saved prefs are read back only
        // after the panel has closed.
        host.Find<Slider>("effectSlider").value = 0.3f;
        Assert.Equal(0.3f, host.Find<AudioSource>("SoundManager/effectSound").volume);
        host.Click("Setting/close");
        Assert.Null(host.Find("Setting"));
        Assert.Equal((0.3f, 2), (PlayerPrefs.GetFloat("effectvol"), PlayerPrefs.GetInt("difficulty")));

        // Facebook login is allowed only around the link click. Linking stores fb-local-user and
        // flips the button to the unbind text; a second click clears the id to an empty string and
        // flips it back.
        FB.SetLoginAllowedForTests(true);
        host.Click("settingButton");
        Assert.Equal(Ui("account_link"), Text(host, "accountConnectButtonText"));
        // After reopening, the saved dropdown value 2 reads back as AIDifficulty.Hard.
        Assert.Equal(AIDifficulty.Hard, (AIDifficulty)host.Find<Dropdown>("Setting/difficulty").value);
        host.Click("accountConnectButton");
        Assert.True(host.RunUntil(() => Text(host, "accountConnectButtonText") == Ui("account_unbind"), 5f), "not linked");
        FB.SetLoginAllowedForTests(false);
        Assert.Equal("fb-local-user", Stored(host).FacebookId);
        host.Click("accountConnectButton");
        Assert.True(host.RunUntil(() => Text(host, "accountConnectButtonText") == Ui("account_link"), 5f), "not unlinked");
        Assert.Equal("", Stored(host).FacebookId);

        // With nothing to restore, the popup shows restore_nothing. The two page buttons each open
        // a URL, checked as the last two opened, in click order.
        host.Click("Setting/restore");
        Assert.True(host.RunUntil(() => Text(host, "popupPanel/popupText") == Ui("restore_nothing"), 2f), "restore found something");
        host.Click("privacyPolicy");
        host.Click("Setting/contract");
        Assert.Equal(new[] { "http://www.dorvimex.example/?page_id=813", "http://www.dorvimex.example/?page_id=816" }, Application.OpenedURLs.TakeLast(2));
    }

    [Fact]
    public void CouponsAddGemsAndCardsAndAnUnknownCodeIsRefused()
    {
        using GameHost host = Lobby();
        host.Click("settingButton");
        host.RunFor(0.1f);
        // The coupon button closes Setting. An unknown code gives user_request_error and leaves
        // the coupon popup open; oneBtn dismisses the error, and the next code is typed into the
        // same input.
        host.Click("couponButton");
        Assert.Null(host.Find("Setting"));
        host.Type("couponInput", "NOPE42");
        host.Click("okButton");
        Assert.True(host.RunUntil(() => Text(host, "popupPanel/popupText") == Ui("user_request_error"), 5f), "unknown code not refused");
        Assert.NotNull(host.Find("couponPopupObj"));

        host.Click("popupPanel/oneBtn");
        host.Type("couponInput", "GEM100");
        host.Click("okButton");
        // GEM100 adds 100 to the seeded 50 gems, so both the lobby and the Store show 150.
        Assert.True(host.RunUntil(() => Text(host, "DicePopup/getDesc") == "100", 5f), "gems not shown");
        Assert.Equal("150", Text(host, "LobbyUI/gemText"));
        Assert.Equal(150, Stored(host).Gems);
        host.Click("DicePopup");
        Assert.Null(host.Find("DicePopup"));

        host.Click("settingButton");
        host.Click("couponButton");
        // CARD1 adds one MagX to the 2 already owned: the reward card shows x1, while a lobby card
        // and the Store show 3.
        host.Type("couponInput", "CARD1");
        host.Click("okButton");
        Assert.True(host.RunUntil(() => Text(host, "RewardCard0/cardCountText") == "x1", 5f), "card not shown");
        Assert.Equal(3, Stored(host).Cards["MagX"]);
        Assert.Contains(HostUi.Active(), g => HostUi.PathOf(g).EndsWith("Card(Clone)/cardCountText") && g.GetComponent<Text>().text == "x3");

        // A card with no local character is still shown and kept.
        lock (host.Server.Store.Sync)
            host.Server.Store.Coupons.Add("CARD2", new Coupon { ItemType = "card", Amount = 2, CardName = "Nobody" });
        host.Click("settingButton");
        host.Click("couponButton");
        host.Type("couponInput", "CARD2");
        host.Click("okButton");
        Assert.True(host.RunUntil(() => Text(host, "RewardCard0/cardCountText") == "x2", 5f), "unknown card not shown");
        // The Nobody card is checked in UserData.userCharacterList, not among the lobby's cards.
        Assert.Contains(UserData.userCharacterList, c => c.CharacterName == "Nobody" && c.CardCount == 2);
    }

    // The lobby asks after the third match; yes leads to the store page, and the popup shown again starts over.
    [Fact]
    public void ReviewAskedAfterTheThirdMatchYesOpensTheStorePageAndNextCloses()
    {
        using GameHost host = Lobby(u => PlayerPrefs.SetInt("play count", 2));
        // A zero AI match delay lets the rank match begin at once; play count 2 plus this match
        // makes the third.
        host.Server.Options.AiMatchDelay = TimeSpan.Zero;
        Assert.Null(host.Find("ReviewPopup"));
        host.Click("Fight/rankMatchButton");
        Assert.True(host.RunUntil(() => host.Find<Text>("Main Camera/count")?.text == "3", 15f), "no countdown");
        // The pause is sent once the countdown shows 3; the test then waits for 01_Lobby, where
        // the review question appears.
        Application.SendPause(true);
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 8f), "not back in the lobby");
        host.RunFor(0.1f);
        Assert.Equal(Ui("review_question"), Text(host, "reviewPanel/text"));
        host.Click("yesButton");
        Assert.Equal(Ui("write_review"), Text(host, "reviewPanel/text"));
        host.Click("goReviewButton");
        Assert.StartsWith("market://details?id=", Application.OpenedURLs.Last());
        Assert.Null(host.Find("ReviewPopup"));

        // ShowReview reopens the popup at the question, with no next button until yes is tapped;
        // yes and then next closes it.
        PopupManager.reviewPopup.GetComponent<ReviewPopup>().ShowReview();
        Assert.Equal((Ui("review_question"), null), (Text(host, "reviewPanel/text"), host.Find("reviewPanel/nextButton")));
        host.Click("yesButton");
        host.Click("reviewPanel/nextButton");
        Assert.Null(host.Find("ReviewPopup"));
    }

    // The no path leads to feedback; an empty text is still sent to the review log.
    [Fact]
    public void ReviewNoSendsFeedbackEvenEmptyAndCloseCloses()
    {
        using GameHost host = Lobby(u => PlayerPrefs.SetInt("play count", 3));
        // A play count of 3 already meets the condition, so the popup shows on entering the lobby
        // without a match; a few frames let it appear.
        host.RunFor(0.1f);
        host.Click("noButton");
        Assert.Equal(Ui("write_feedback"), Text(host, "reviewPanel/text"));
        host.Click("goReviewButton");
        // On the no path, goReviewButton hides reviewPanel and leaves feedbackPanel's button to
        // click.
        Assert.Null(host.Find("reviewPanel"));
        host.Click("feedbackPanel/feedbackButton");
        Assert.Equal(Ui("thank_you"), Text(host, "reviewPanel/text"));
        Assert.True(host.RunUntil(() => Sent(host, "/review/log"), 5f), "feedback not sent");
        // Single fails unless exactly one review was stored; the test expects it to hold the user
        // id and an empty text.
        lock (host.Server.Store.Sync)
            Assert.Equal(new Review(Id, ""), host.Server.Store.Reviews.Single());
        host.Click("reviewPanel/closeButton");
        Assert.Null(host.Find("ReviewPopup"));
    }
}
