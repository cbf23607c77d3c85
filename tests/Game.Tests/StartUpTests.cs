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
    readonly GameHost host = new GameHost();

    public void Dispose()
    {
        host.Dispose();
        PlayGamesPlatform.SetLocalPlayerIdForTests(null);
        FB.SetLoginAllowedForTests(false);
        Application.QuitRequested = false;
        Application.OpenedURLs.Clear();
    }

    static string L(string key) { return Local_UGUI_Text.language_ui_text[key]; }

    string Text(string name) { return host.Find<Text>(name)?.text; }

    int Requests(string path) { return host.Server.WebRequests.Count(r => r.Path == path); }

    void StartIntro(string signInId)
    {
        PlayGamesPlatform.SetLocalPlayerIdForTests(signInId);
        host.PointAtServer();
        host.Load("Intro");
    }

    bool NameForm() { return host.Find("userNamePanel") != null && Text("popupTitleText") != ""; }

    // Waits for the intro popup's notice and checks its text.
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
        Assert.Equal("0%", Text("loadingText"));
        host.RunFor(0.02f);
        Assert.Equal("50 % ", Text("loadingText"));
        Assert.True(host.RunUntil(NameForm, 10f), "no name form");
        Assert.Equal("100 % ", Text("loadingText"));
        Assert.Equal(L("intro_create_username_title"), Text("popupTitleText"));

        host.Type("userNameInput", "NewHero");
        host.Click("userNameCheckButton");
        Assert.True(host.RunUntil(() => host.Find("linkageFacebookPanel") != null, 10f), "no Facebook offer");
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

        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "Tutorial", 10f), "no tutorial");
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        Assert.Equal(user.UserId, UserData.userInfo.UserID);
        Assert.Equal("NewHero", UserData.userInfo.UserName);
        Assert.Equal(user.Coins, UserData.userInfo.CoinCount);
        Assert.Equal(user.Cards.Count, UserData.userDataList.Count);
        Assert.Equal(host.Server.Store.ShopItems.Count, ShopData.shopItemDataList.Count);
    }

    [Fact]
    public void KnownSignInIdGoesStraightToLoginDataAndLaterRunToLobby()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        StartIntro("seed-player");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 10f), "no lobby");
        Assert.Equal("u-1001", UserData.userInfo.UserID);
        Assert.Equal("SeedPlayer", UserData.userInfo.UserName);
        Assert.Equal(0, Requests("/account/create"));
    }

    // Too short, too long, filtered and taken names each show their notice and return to the form.
    [Fact]
    public void BadNamesShowTheirNoticeAndReturnToTheForm()
    {
        StartIntro("new-sign-in");
        Assert.True(host.RunUntil(NameForm, 10f), "no name form");
        string taken = L("intro_create_userid_fail_notice") + "\n" + L("try_agine_later");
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
        Assert.Equal(1, Requests("/account/create"));
        Assert.Null(host.Server.Store.FindByOsId("new-sign-in"));
    }

    [Theory]
    [InlineData(VersionAnswer.UpdateApp, "intro_appver_title", "intro_appver_notice")]
    [InlineData(VersionAnswer.AppCheck, "server_not_response_title", "server_maintenance")]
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
        Assert.Equal(answer == VersionAnswer.UpdateApp, Application.OpenedURLs.Any(u => u.StartsWith("market://details?id=")));
        Assert.Equal(0, Requests("/account/mapping"));
    }

    [Fact]
    public void VersionCheckFailingFiveTimesShowsTimeOut()
    {
        host.Server.Options.VersionAnswer = VersionAnswer.ServerError;
        StartIntro("seed-player");
        for (int i = 1; i <= 5; i++)
        {
            SeeNotice(L("server_not_response_notice"));
            Assert.Equal(i, Requests("/data/checkVersion"));
            host.Click("noticeCheckButton");
        }
        SeeNotice(L("server_not_response_notice") + "\n" + L("try_agine_later"));
        Assert.Equal(5, Requests("/data/checkVersion"));
        host.Click("noticeCheckButton");
        Assert.True(Application.QuitRequested);
        Assert.Empty(Application.OpenedURLs);
    }
}
