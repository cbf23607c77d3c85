/*
 * Drives the game's start-up scenes through a GameHost and checks what they leave behind: screen
 * texts, PlayerPrefs, static game data and the requests the host's server saw. Each test loads
 * Intro or TempIntro, advances frames with RunFor or RunUntil, and acts through Type and Click on
 * objects found by path. Intro tests first set the Play Games sign-in id, and StartIntro then
 * points the game at the server before loading. Static state persists between tests, so Dispose
 * puts the platform and Application test switches back to their defaults, and some tests clear
 * static data themselves before loading.
 */
using Facebook.Unity;
using GooglePlayGames;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Start-up (Intro), developer login (TempIntro), local data loader, loading screen and sound.
public class StartUpTests : IDisposable
{
    /// <summary>
    /// A new host is built for each test, because xUnit creates a fresh instance of the class per
    /// test and calls Dispose after it.
    /// </summary>
    readonly GameHost host = new GameHost();

    /// <summary>
    /// Clears the sign-in id, the Facebook login switch, the quit flag and the opened URLs, which
    /// these tests set or assert on, so that later tests start from their defaults.
    /// </summary>
    public void Dispose()
    {
        host.Dispose();
        PlayGamesPlatform.SetLocalPlayerIdForTests(null);
        FB.SetLoginAllowedForTests(false);
        Application.QuitRequested = false;
        Application.OpenedURLs.Clear();
    }

    /// <summary>
    /// Reads a localized UI text by key, from the table the start-up loaded; it can only be called
    /// once loading has run.
    /// </summary>
    static string L(string key) { return Local_UGUI_Text.language_ui_text[key]; }

    /// <summary>
    /// Returns null when no Text is found at that path, so wait conditions can poll before the
    /// object exists.
    /// </summary>
    string Text(string name) { return host.Find<Text>(name)?.text; }

    int Requests(string path) { return host.Server.WebRequests.Count(r => r.Path == path); }

    /// <summary>
    /// The sign-in id chooses the account: "seed-player" maps to the seeded u-1001, and
    /// "new-sign-in" has no account and leads to the name form.
    /// </summary>
    void StartIntro(string signInId)
    {
        PlayGamesPlatform.SetLocalPlayerIdForTests(signInId);
        host.PointAtServer();
        host.Load("Intro");
    }

    /// <summary>
    /// The name panel can exist before its title is filled in, so both must be present for the form
    /// to count as shown.
    /// </summary>
    bool NameForm() { return host.Find("userNamePanel") != null && Text("popupTitleText") != ""; }

    /// <summary>
    /// Waits for any notice text, then compares it exactly, so a wrong notice fails on the Equal
    /// rather than on a time-out.
    /// </summary>
    void SeeNotice(string text)
    {
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(Text("noticePanel/noticeText")), 10f), "no notice");
        Assert.Equal(text, Text("noticePanel/noticeText"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NewSignInIdNamesAccountOffersFacebookAndFirstRunGoesToTutorial(bool linkFacebook)
    {
        FB.SetLoginAllowedForTests(true);
        StartIntro("new-sign-in");
        // The loading label reads "0%" at load, "50 % " after one short step and "100 % " once the
        // form shows; the comparisons are exact, spaces included.
        Assert.Equal("0%", Text("loadingText"));
        host.RunFor(0.02f);
        Assert.Equal("50 % ", Text("loadingText"));
        Assert.True(host.RunUntil(NameForm, 10f), "no name form");
        Assert.Equal("100 % ", Text("loadingText"));
        Assert.Equal(L("intro_create_username_title"), Text("popupTitleText"));

        host.Type("userNameInput", "NewHero");
        host.Click("userNameCheckButton");
        Assert.True(host.RunUntil(() => host.Find("linkageFacebookPanel") != null, 10f), "no Facebook offer");
        // The account exists once the Facebook offer shows, so the name was saved before the
        // choice was made.
        User user = host.Server.Store.FindByOsId("new-sign-in");
        Assert.Equal("NewHero", user.UserName);
        if (linkFacebook)
        {
            host.Click("linkageFacebookYesButton");
            SeeNotice(L("facebook_link_success"));
            Assert.Equal("fb-local-user", user.FacebookId);
            host.Click("noticeCheckButton");
        }
        else
            host.Click("linkageFacebookNoButton");

        // A first run goes to Tutorial whether or not Facebook was linked, and it stores the
        // Tutorial flag along with the user, shop and coin data.
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "Tutorial", 10f), "no tutorial");
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        Assert.Equal(user.UserId, UserData.userInfo.UserID);
        Assert.Equal("NewHero", UserData.userInfo.UserName);
        Assert.Equal(user.Coins, UserData.userInfo.CoinCount);
        Assert.Equal(host.Server.Store.ShopItems.Count, ShopData.shopItemDataList.Count);
    }

    [Fact]
    public void KnownSignInIdGoesStraightToLoginDataAndLaterRunToLobby()
    {
        // A stored Tutorial flag is what sends a known account to the lobby instead of the
        // tutorial.
        PlayerPrefs.SetInt("Tutorial", 1);
        StartIntro("seed-player");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 10f), "no lobby");
        Assert.Equal("u-1001", UserData.userInfo.UserID);
        // A known sign-in id logs in without creating an account.
        Assert.Equal(0, Requests("/account/create"));
    }

    // Too short, too long, filtered and taken names each show their notice and return to the form.
    [Fact]
    public void BadNamesShowTheirNoticeAndReturnToTheForm()
    {
        StartIntro("new-sign-in");
        Assert.True(host.RunUntil(NameForm, 10f), "no name form");
        // The notice for a taken name joins two localized lines with a newline.
        string taken = L("intro_create_userid_fail_notice") + "\n" + L("try_agine_later");
        // Each entry gives the typed name, the notice key (null meaning the taken-name notice),
        // and the text the field must still hold after the notice closes; names refused locally
        // clear the field, and only the taken name is kept.
        foreach ((string name, string notice, string kept) in new[]
        {
            ("", "intro_username_insert", ""), ("a", "intro_username_insert", ""), ("abcdefghijkl", "intro_username_insert", ""),
            ("admin", "intro_unavailable username", ""), ("SeedPlayer", null, "SeedPlayer"),
        })
        {
            host.Type("userNameInput", name);
            host.Click("userNameCheckButton");
            SeeNotice(notice == null ? taken : L(notice));
            host.Click("noticeCheckButton");
            Assert.Equal(kept, host.Find<InputField>("userNameInput").text);
        }
        // Only the taken name reaches /account/create, and no account is made for this sign-in id.
        Assert.Equal(1, Requests("/account/create"));
        Assert.Null(host.Server.Store.FindByOsId("new-sign-in"));
    }

    [Theory]
    [InlineData(VersionAnswer.UpdateApp, "intro_appver_title", "intro_appver_notice")]
    [InlineData(VersionAnswer.ServerCheck, "server_not_response_title", "server_maintenance")]
    public void VersionCheckRefusalShowsPopupAndOkQuits(VersionAnswer answer, string title, string notice)
    {
        host.Server.Options.VersionAnswer = answer;
        StartIntro("seed-player");
        SeeNotice(L(notice));
        Assert.Equal(L(title), Text("popupTitleText"));
        Assert.Equal("50 % ", Text("loadingText"));
        host.Click("noticeCheckButton");
        Assert.True(Application.QuitRequested);
        // Only the update answer opens a store link before quitting; a maintenance answer just
        // quits.
        Assert.Equal(answer == VersionAnswer.UpdateApp, Application.OpenedURLs.Any(u => u.StartsWith("market://details?id=")));
        // A refused version check stops before the account mapping request.
        Assert.Equal(0, Requests("/account/mapping"));
    }

    [Fact]
    public void VersionCheckFailingFiveTimesShowsTimeOut()
    {
        host.Server.Options.VersionAnswer = VersionAnswer.ServerError;
        StartIntro("seed-player");
        // Each of the first five failures shows the plain notice, and the request count equals the
        // attempt number, so each OK retries once.
        for (int i = 1; i <= 5; i++)
        {
            SeeNotice(L("server_not_response_notice"));
            Assert.Equal(i, Requests("/data/checkVersion"));
            host.Click("noticeCheckButton");
        }
        // After the fifth failure's OK no sixth request is sent; a time-out notice with the extra
        // line shows, and its OK quits without opening a link.
        SeeNotice(L("server_not_response_notice") + "\n" + L("try_agine_later"));
        Assert.Equal(5, Requests("/data/checkVersion"));
        host.Click("noticeCheckButton");
        Assert.True(Application.QuitRequested);
        Assert.Empty(Application.OpenedURLs);
    }

    [Fact]
    public void DeveloperLoginSavesFieldsSetsServersAndFetchesMapFirst()
    {
        // Cleared so that the file comparison after login proves this login fetched the map.
        NoteDownLoad.mapText = null;
        host.Load("TempIntro");
        host.RunFor(0.02f);
        Assert.Equal(new[] { "", "", "203.0.113.10", "6090", "203.0.113.10", "6091", "203.0.113.10", "6092", "0", "0" }, Fields());

        // The values follow FieldNames order; stage 1 and map id 2 select the NoteMap/1/2.txt file
        // compared below.
        string[] typed = { "u-1001", "Tester", "127.0.0.1", host.Server.BattlePort.ToString(), "127.0.0.1",
            host.Server.MatchingPort.ToString(), "127.0.0.1", host.Server.WebPort.ToString(), "1", "2" };
        for (int i = 0; i < typed.Length; i++)
            host.Type(FieldNames[i], typed[i]);
        host.Click("startButton");
        // A second press before the answer sends no second login.
        host.Click("startButton");
        // This notice shows right after the press, while the login answer is still pending.
        Assert.Equal("서버로부터 정보를 받는 중!", Text("noticeText"));
        Assert.Equal("Tester", PlayerPrefs.GetString("Name"));
        Assert.Equal(2, PlayerPrefs.GetInt("MapId"));
        Assert.Equal(host.Server.BattlePort, MatchingManager.BATTLE_SERVER_PORT);
        Assert.Equal("http://127.0.0.1:" + host.Server.WebPort, WebManager.Instance.webServerURL);

        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "Tutorial", 10f), "login did not go on");
        // Exactly getData then mapData, which also shows that the second press sent no second
        // login.
        Assert.Equal(new[] { "/account/getData", "/data/mapData" }, host.Server.WebRequests.Select(r => r.Path));
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "NoteMap", "1", "2.txt")), NoteDownLoad.mapText);
        Assert.Equal(host.Server.Store.GetUser("u-1001").Coins, UserData.userInfo.CoinCount);
        // Both sides are sorted, so only the set of card names matters, not their order.
        Assert.Equal(host.Server.Store.GetUser("u-1001").Cards.Keys.OrderBy(k => k), UserData.userCharacterList.Select(c => c.CharacterName).OrderBy(k => k));
    }

    /// <summary>
    /// The order matches both Fields() and the typed arrays, index by index.
    /// </summary>
    static readonly string[] FieldNames = { "idInput", "nameInput", "battleIpInput", "battlePortInput", "matchingIpInput",
        "matchingPortInput", "webIpInput", "webPortInput", "stageLevelInput", "mapIdInput" };

    string[] Fields() { return FieldNames.Select(n => host.Find<InputField>(n).text).ToArray(); }

    [Fact]
    public void DeveloperLoginRestoresSavedFieldsAndRefusesBadEntries()
    {
        // Only these four values are saved, under the keys as spelled here, and only they replace
        // the defaults on load.
        PlayerPrefs.SetString("ID", "u-1001");
        PlayerPrefs.SetString("Name", "Tester");
        PlayerPrefs.SetString("WebIP", "127.0.0.1");
        PlayerPrefs.SetInt("StageLvel", 1);
        host.Load("TempIntro");
        host.RunFor(0.02f);
        Assert.Equal(new[] { "u-1001", "Tester", "203.0.113.10", "6090", "203.0.113.10", "6091", "127.0.0.1", "6092", "1", "0" }, Fields());

        // With both the id and the battle IP empty, the ID notice is the one reported.
        host.Type("idInput", "");
        host.Type("battleIpInput", "");
        host.Click("startButton");
        Assert.Equal("ID 입력 안 됨!", Text("noticeText"));

        host.Type("idInput", "u-1002");
        host.Type("battleIpInput", "127.0.0.1");
        host.Type("nameInput", "admin");
        host.Click("startButton");
        Assert.Equal("사용할 수 없는 닉네임", Text("noticeText"));
        // A refused name leaves the saved ID unchanged, so nothing is saved before the checks
        // pass.
        Assert.Equal("u-1001", PlayerPrefs.GetString("ID"));

        // A non-numeric port is refused like an empty one and nothing is saved.
        host.Type("nameInput", "Tester");
        host.Type("battlePortInput", "60x0");
        host.Click("startButton");
        Assert.Equal("Battle서버 Port 입력 안 됨!", Text("noticeText"));
        // BattlePort was never saved, so it reads back as an empty string.
        Assert.Equal(("u-1001", ""), (PlayerPrefs.GetString("ID"), PlayerPrefs.GetString("BattlePort")));
        host.RunFor(0.2f);
        // A refused entry sends no web request, even after some frames.
        Assert.Empty(host.Server.WebRequests);

        // An empty stage field is read as 0 and the login goes on.
        PlayerPrefs.SetInt("Tutorial", 1);
        // The matching and web fields are set to the host's ports so that the login can reach the
        // server this time.
        host.Type("idInput", "u-1001");
        host.Type("stageLevelInput", "");
        host.Type("battlePortInput", host.Server.BattlePort.ToString());
        host.Type("matchingIpInput", "127.0.0.1");
        host.Type("matchingPortInput", host.Server.MatchingPort.ToString());
        host.Type("webPortInput", host.Server.WebPort.ToString());
        host.Click("startButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 10f), "empty stage stopped the login");
        // The empty stage field became 0, and the login still reached the lobby.
        Assert.Equal(0, NoteDownLoad.stage_level);
    }

    // Card ids with skill types, sprites, table sizes and font: what the start-up loaded.
    static string Loaded()
    {
        // Everything goes into one string, so a single Equal compares the two loads.
        return string.Join(" ", CharacterInfoData.characterInfoDataList.Select(c => c.CharacterID + ":" + c.SkillType)) + "|"
            + string.Join(" ", CharacterInfoData.characterCardSpriteDictionary.Keys) + "|" + CharacterInfoData.characterSkillDataDictionary.Count + " "
            + CharacterScriptData.characterScriptDictionary.Count + " " + Local_UGUI_Text.language_ui_text.Count + " "
            + StoryDialogueData.storyDialogueDictionary.Count + " " + Local_UGUI_Text.language_ui_font.name + " " + PlayerPrefs.GetString("language");
    }

    [Fact]
    public void DataLoaderInSceneStartedDirectlyLoadsWhatTheIntroLoads()
    {
        StartIntro("seed-player");
        host.RunFor(0.02f);
        string intro = Loaded();
        Assert.Contains("EnGoon:", intro);
        // Every character has its card, its texts, a skill manager (all 13 are someone's skill) and a model with an Animator.
        Assert.Equal(13, CharacterInfoData.characterInfoDataList.Select(c => c.SkillName).Distinct().Count());
        foreach (Character c in CharacterInfoData.characterInfoDataList)
        {
            Assert.True(CharacterInfoData.characterCardSpriteDictionary.ContainsKey(c.CharacterID) && CharacterScriptData.characterScriptDictionary.ContainsKey(c.CharacterID));
            // Each skill's manager type is looked up by its name plus "_Manager" in the assembly
            // that holds Skill.
            Assert.True(CharacterInfoData.characterSkillDataDictionary.ContainsKey(c.SkillName) && typeof(Skill).Assembly.GetType(c.SkillName + "_Manager") != null);
            Assert.NotNull(UnityEngine.Object.Instantiate(Resources.Load<Transform>("Character/" + c.CharacterID)).GetComponent<Animator>());
        }

        using GameHost direct = new GameHost();
        // These tables are cleared so that the TempIntro load must fill them again; its result
        // must match the Intro's.
        Local_UGUI_Text.language_ui_text = null;
        Local_UGUI_Text.language_ui_font = null;
        CharacterScriptData.characterScriptDictionary = null;
        StoryDialogueData.storyDialogueDictionary = null;
        direct.Load("TempIntro");
        direct.RunFor(0.02f);
        Assert.Equal(intro, Loaded());
    }

    [Fact]
    public void LoadingScreenShowsTipCountsHidesAndIgnoresSecondChange()
    {
        host.Load("TempIntro");
        host.RunFor(0.02f);
        GameObject web = WebManager.Instance.gameObject;
        GameSceneManager loading = GameSceneManager.Instance;
        loading.ChangeScene("03_StoryScene");
        // The second call is ignored: the scene still ends up as 03_StoryScene, as checked after
        // the extra wait.
        loading.ChangeScene("Tutorial");
        Assert.Equal("0%", Text("SceneChange/Text"));
        (string, string) tip = (Text("SceneChange/TutorialTitle"), Text("SceneChange/TutorialContent"));
        // The tip shown must be one of the list's entries, with its title and content localized.
        Assert.Contains(tip, loading.tutorialContextList.Select(t => (L(t.titleKey), L(t.contextKey))));

        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "03_StoryScene", 3f), "no scene change");
        host.RunFor(0.1f);
        Assert.Equal("100%", Text("SceneChange/Text"));
        // The TempIntro scene's object is gone after the change, while the web and loading
        // managers remain.
        Assert.Null(host.Find("TempIntro"));
        Assert.True(host.RunUntil(() => host.Find("SceneChange") == null, 2f), "loading screen stays");
        // Unity's null check on these objects fails once they are destroyed, so this shows they
        // survived the scene change.
        Assert.True(web != null && loading != null);
        host.RunFor(1.5f);
        Assert.Equal("03_StoryScene", SceneManager.ActiveSceneName);
    }

    [Fact]
    public void SoundManagerAppliesSavedVolumesPlaysAndStaysSingle()
    {
        PlayerPrefs.SetFloat("effectvol", 0.3f);
        PlayerPrefs.SetFloat("backvol", 0.5f);
        PlayerPrefs.SetInt("Tutorial", 1);
        StartIntro("seed-player");
        host.RunFor(0.02f);
        SoundManager sound = SoundManager.Instance;
        AudioSource effect = host.Find<AudioSource>("SoundManager/effectSound"), music = host.Find<AudioSource>("SoundManager/backGroundSound");
        // Saved volumes are applied when the sound manager starts.
        Assert.Equal((0.3f, 0.5f), (effect.volume, music.volume));

        sound.ButtonTouchSound();
        sound.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Paint"), -0.5f);
        sound.Background(Resources.Load<AudioClip>("Audio/Lobby"));
        // The played list records clip names, with the button sound first; the pan passed to
        // EffectSound stays on the effect source.
        Assert.Equal(new[] { "buttonAudioClip", "Paint" }, effect.played);
        Assert.Equal(-0.5f, effect.panStereo);
        Assert.True(music.isPlaying && music.played.SequenceEqual(new[] { "Lobby" }));

        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 10f), "no lobby");
        host.RunFor(0.1f);
        // After the lobby loads, exactly one SoundManager exists across all objects, and it is the
        // first instance.
        Assert.Same(sound, Assert.Single(EngineLoop.AllGameObjects.Select(go => go.GetComponent<SoundManager>()), s => s != null));
        Assert.Same(sound, SoundManager.Instance);
    }
}
