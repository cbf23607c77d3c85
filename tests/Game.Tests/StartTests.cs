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
        Assert.Equal(Local_UGUI_Text.language_ui_text["find_opponent"], host.Find<Text>("PopupMenu/popupPanel/popupText").text);
        Assert.NotNull(host.Find("popupPanel/engoonHeadObj"));
        Assert.False(host.Find<ScrollRect>("LobbyUI/lobbyScroll").enabled);

        // A lone rank player meets the computer after the server's wait, over a battle link made before the scene change.
        Assert.True(host.RunUntil(() => host.Find<Text>("Main Camera/count")?.text == "3", 25f), "no countdown in 02_Game");
        Assert.Equal("02_Game", SceneManager.ActiveSceneName);
        Assert.Equal(("A", 1), (GameData.matchData.aiFlag, PlayerPrefs.GetInt("play count")));
        Assert.Equal(TcpClientManager.NetworkState.CONNECTION, GameData.battleNetworkManager.ConnectionCheck());
        Assert.Single(host.Server.MatchingReceived, l => l.Contains("\"protocol\":\"REDAY\""));
        Assert.Contains(host.Server.MatchingReceived, l => l.Contains("\"protocol\":\"LIFE\""));
        // The rank button sets up the deck (BattleSetting).
        Assert.Contains("\"battle_type\":\"N\",\"opponent_id\":\"\",\"is_induce\":\"false\",\"card1\":\"EnGoon\"", host.Server.MatchingReceived.Single(l => l.Contains("\"DATA\"")));
    }
}
