using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    // The README session: developer login with a server-seeded id, the lobby shows the account's goods,
    // and a rank match from the lobby reaches the battle's countdown.
    [Fact]
    public void DeveloperLoginReachesLobbyAndRankMatchCountsDown()
    {
        using GameHost host = new GameHost();
        host.StartDeveloperLogin();

        User user = host.Server.Store.GetUser("u-1001");
        Assert.True(host.RunUntil(() => host.Find<Text>("LobbyUI/coinText")?.text.Length > 0, 15f), "lobby not reached");
        Assert.Equal("01_Lobby", SceneManager.ActiveSceneName);
        Assert.Equal(user.Coins.ToString(), host.Find<Text>("LobbyUI/coinText").text);
        Assert.Equal(user.Gems.ToString(), host.Find<Text>("LobbyUI/gemText").text);

        // Matching can start once the lobby's link has said CONNECT.
        Assert.True(host.RunUntil(() => host.Server.MatchingReceived.Any(l => l.Contains("\"protocol\":\"CONNECT\"")), 10f));
        host.Click("Fight/rankMatchButton");

        Assert.True(host.RunUntil(() => host.Find<Text>("Main Camera/count")?.text == "3", 25f), "no countdown in 02_Game");
        Assert.Equal("02_Game", SceneManager.ActiveSceneName);
    }
}
