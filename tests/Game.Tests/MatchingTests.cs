using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J15 matching: the lobby's MatchingManager against the matching and battle server stand-ins.
public class MatchingTests
{
    static string Ui(string key) { return Local_UGUI_Text.language_ui_text[key]; }

    static string PopupText(GameHost host) { return host.Find<Text>("PopupMenu/popupPanel/popupText")?.text; }

    static bool ScrollOn(GameHost host) { return host.Find<ScrollRect>("LobbyUI/lobbyScroll").enabled; }

    static int Sent(GameHost host, string protocol, string user = "u-1001")
    {
        return host.Server.MatchingReceived.Count(l => l.Contains("\"protocol\":\"" + protocol + "\"") && l.Contains(user));
    }

    // Developer login as u-1001 into the lobby, until its matching link has said CONNECT.
    static GameHost Lobby()
    {
        GameHost host = new GameHost();
        host.EnterLobby();
        return host;
    }

    // Cancel drops the link and gives the scroll back; a press before the link is back does nothing,
    // and once it is back a new match starts.
    [Fact]
    public void CancelDisconnectsAndReenablesScroll()
    {
        using GameHost host = Lobby();
        host.Server.Options.AiMatchDelay = TimeSpan.FromSeconds(1);
        host.Click("Fight/rankMatchButton");
        host.RunFor(0.1f);
        host.Click("popupPanel/oneBtn");
        host.RunFor(0.1f);
        Assert.Null(host.Find("PopupMenu/popupPanel"));
        Assert.True(ScrollOn(host));

        host.Click("Fight/rankMatchButton");
        host.RunFor(0.1f);
        Assert.Null(host.Find("PopupMenu/popupPanel"));
        Assert.True(ScrollOn(host));

        Assert.True(host.RunUntil(() => Sent(host, "CONNECT") == 2, 5f), "no reconnect");
        Assert.Equal("01_Lobby", SceneManager.ActiveSceneName);
        host.Click("Fight/rankMatchButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "02_Game", 10f));
        Assert.Equal(1, PlayerPrefs.GetInt("play count"));
    }

    // A player waiting in the queue: the idle lobby is invited; accepting matches the two players.
    [Fact]
    public void AcceptedInvitationMatchesWaitingPlayer()
    {
        using GameHost host = Lobby();
        host.Server.Options.AiMatchDelay = TimeSpan.FromSeconds(10);
        using Rival rival = new Rival(host.Server.MatchingPort);
        rival.Send("DATA");
        Assert.True(host.RunUntil(() => host.Find<Text>("MessagePopup/msgText")?.text == Ui("matching_induce"), 5f), "no invitation");
        host.Click("MessagePopup/okBtn");

        Assert.Equal("true", GameData.isInduce);
        Assert.Contains("\"DATA\"", rival.Read());
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "02_Game", 10f));
        Assert.Equal("P", GameData.matchData.aiFlag);
        Assert.Contains("\"battle_type\":\"N\",\"opponent_id\":\"\",\"is_induce\":\"true\"", host.Server.MatchingReceived.Single(l => l.Contains("\"DATA\"") && l.Contains("u-1001")));
    }

    // The matched opponent drops before reaching the battle server: the server says LIFE.
    [Fact]
    public void OpponentDropShowsPopup()
    {
        using GameHost host = Lobby();
        host.Server.Options.AiMatchDelay = TimeSpan.FromSeconds(10);
        host.Click("Fight/rankMatchButton");
        Assert.True(host.RunUntil(() => Sent(host, "DATA") == 1, 2f));
        using (Rival rival = new Rival(host.Server.MatchingPort))
        {
            rival.Send("DATA");
            Assert.Contains("\"DATA\"", rival.Read());
        }
        Thread.Sleep(300);
        Assert.True(host.RunUntil(() => PopupText(host) == Ui("opponent_disconnection"), 3f), "no drop popup");
        host.Click("popupPanel/oneBtn");
        host.RunFor(0.1f);
        Assert.True(ScrollOn(host));
        Assert.Equal("01_Lobby", SceneManager.ActiveSceneName);
    }

    // A friendly request whose friend never comes: NOTFOUND after the server's wait.
    [Fact]
    public void UnpairedFriendlyRequestSaysAlreadyMatching()
    {
        using GameHost host = Lobby();
        host.Server.Options.FriendMatchWait = TimeSpan.FromSeconds(0.5);
        GameData.battleType = BATTLE_TYPE.F;
        GameData.matchData.battleType = "F";
        GameData.matchData.opponentId = "u-1002";
        UI_LobbyFight.Instance.MatchingStart();
        host.RunFor(0.1f);
        Assert.Equal(Ui("match_opponent_response_waiting"), PopupText(host));
        Assert.True(host.RunUntil(() => PopupText(host) == Ui("matching_aready"), 3f), "no NOTFOUND popup");
        Assert.Equal(Ui("close"), host.Find<Text>("oneBtn/oneBtnText").text);
        Assert.True(ScrollOn(host));
        Assert.True(host.RunUntil(() => Sent(host, "CONNECT") == 2, 5f), "link not dropped");
    }

    // No network, while matching or idle in the lobby: the link is dropped and the popup says so.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NoNetworkSaysNetworkUnstable(bool matching)
    {
        using GameHost host = Lobby();
        host.Server.Options.AiMatchDelay = TimeSpan.FromSeconds(10);
        if (matching)
            host.Click("Fight/rankMatchButton");
        try
        {
            Application.internetReachabilityOverride = NetworkReachability.NotReachable;
            Assert.True(host.RunUntil(() => PopupText(host) == Ui("network_unstable"), 2f), "no unstable popup");
        }
        finally
        {
            Application.internetReachabilityOverride = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.True(ScrollOn(host));
        host.Click("popupPanel/oneBtn");
        Assert.Null(host.Find("PopupMenu/popupPanel"));
    }

    // The matching server goes away and comes back on its port: the lobby connects again from scratch.
    [Fact]
    public void LostMatchingLinkReconnects()
    {
        using GameHost host = Lobby();
        host.Server.Options.WebPort = host.Server.WebPort;
        host.Server.Options.MatchingPort = host.Server.MatchingPort;
        host.Server.Options.BattlePort = host.Server.BattlePort;
        host.Server.Stop();
        host.Server.Start();
        Assert.True(host.RunUntil(() => Sent(host, "CONNECT") == 2, 5f), "no reconnect");
        host.Click("Fight/rankMatchButton");
        Assert.Equal(Ui("find_opponent"), PopupText(host));
        Assert.True(host.RunUntil(() => Sent(host, "DATA") == 1, 2f));
    }

    // The second player of a match: a raw matching-server client (JSON lines, NetUserData fields).
    internal sealed class Rival : IDisposable
    {
        readonly TcpClient tcp;
        readonly StreamReader reader;
        readonly StreamWriter writer;

        public Rival(int port)
        {
            tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
            reader = new StreamReader(tcp.GetStream());
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
            reader.ReadLine();
            Send("CONNECT");
        }

        public void Send(string protocol)
        {
            writer.WriteLine("{\"protocol\":\"" + protocol + "\",\"user_id\":\"u-1002\",\"user_name\":\"RivalPlayer\",\"point\":340,\"battle_type\":\"N\",\"opponent_id\":\"\",\"is_induce\":\"false\",\"card1\":\"EnGoon\",\"card2\":\"\",\"card3\":\"\"}");
        }

        public string Read() { return reader.ReadLine(); }

        public void Dispose() { tcp.Dispose(); }
    }
}
