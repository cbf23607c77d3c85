using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimationExitTests
{
    // Developer login up to the filled lobby (or until `reached`).
    internal static void Login(GameHost host, Func<bool> reached = null)
    {
        host.StartDeveloperLogin();
        Assert.True(host.RunUntil(reached ?? (() => host.Find<Text>("LobbyUI/coinText")?.text.Length > 0), 15f), "lobby not reached");
    }

    // Another player asks for a rank match, so the matching server invites the idle lobby player.
    static void Invite(StreamWriter rival) { rival.WriteLine("{\"protocol\":\"DATA\",\"user_id\":\"rival\",\"user_name\":\"Rival\",\"point\":\"0\",\"battle_type\":\"N\"}"); }

    // The match invitation drops down and hides itself once it is closed, and shows again for the next
    // invitation; each overlapping card purchase flashes its own hover, which hides; a failed Facebook link
    // shows a toast for its 2 s.
    [Fact]
    public void PopupsAndToastHideWhenTheirStateEnds()
    {
        using GameHost host = new GameHost();
        Login(host);
        using TcpClient tcp = new TcpClient("127.0.0.1", host.Server.MatchingPort);
        using StreamWriter rival = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
        for (int i = 0; i < 2; i++)
        {
            Invite(rival);
            Assert.True(host.RunUntil(() => host.Find("MessagePopup") != null, 5f), "invitation " + i + " not shown");
            Assert.Equal(Local_UGUI_Text.language_ui_text["matching_induce"], host.Find<Text>("MessagePopup/msgText").text);
            host.Click("MessagePopup/closeBtn");
            Assert.Null(host.Find("MessagePopup"));
        }

        host.Click("ShopCard(Clone)/buyButton");
        for (int i = 0; i < 2; i++)
        {
            host.Click("CardBuyPopup/buyButtonOne");
            Assert.True(host.RunUntil(() => host.Find("CardBuyPopup/hoverObjs" + i) != null, 3f), "hover " + i + " not shown");
        }
        Assert.True(host.RunUntil(() => host.Find("CardBuyPopup/hoverObjs0") == null && host.Find("CardBuyPopup/hoverObjs1") == null, 1.2f));
        host.Click("CardBuyPopup/cancelButton");

        host.Click("settingButton");
        host.RunFor(0.1f);
        host.Click("Setting/accountConnectButton");
        Assert.True(host.RunUntil(() => host.Find("ToastPopup/toastObject") != null, 2f));
        Assert.Equal(Local_UGUI_Text.language_ui_text["facebook_link_fail"], host.Find<Text>("toastObject/toastText").text);
        host.RunFor(1.5f);
        Assert.NotNull(host.Find("ToastPopup/toastObject"));
        host.RunFor(0.6f);
        Assert.Null(host.Find("ToastPopup/toastObject"));
    }

    // The floating number is put back and hidden when its "Varying" state ends.
    [Fact]
    public void VaryingNumberIsPutBackAndHidden()
    {
        using GameHost host = new GameHost();
        host.PointAtServer();
        host.Load("01_Lobby");
        Transform text = GameHost.F<Text>(VaryingNumberText_Manager.Instance, "varyingNumberText").transform;
        Vector3 start = text.localPosition;
        text.gameObject.SetActive(true);
        text.GetComponent<Animator>().Play("Varying", 0, 0f);
        text.localPosition = start + Vector3.up * 50f; // where the "Varying" clip carries it
        host.RunFor(1.1f);
        Assert.Null(host.Find("varyingNumberText"));
        Assert.Equal(start, text.localPosition);
    }

    // A skill effect hides itself (or is destroyed) once its particles are done, again after every enable.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SkillEffectCleansUpWhenParticlesEnd(bool onlyDeactivate)
    {
        using GameHost host = new GameHost();
        GameObject effect = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Skill/Effect/CopyEffect"));
        effect.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
        for (int cast = 0; cast < (onlyDeactivate ? 2 : 1); cast++)
        {
            effect.SetActive(false);
            effect.SetActive(true);
            host.RunFor(0.9f);
            Assert.True(effect.activeSelf);
            host.RunFor(0.7f);
            Assert.False(effect != null && effect.activeSelf);
        }
        Assert.Equal(onlyDeactivate, effect != null);
    }

    // The bolt keeps its line on its two ends and rises 3 units a second.
    [Fact]
    public void LightningLineFollowsItsEndsAndRises()
    {
        using GameHost host = new GameHost();
        GameObject bolt = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Skill/Effect/Lightning"));
        bolt.transform.position = new Vector3(4.2f, -10f, 0f);
        host.RunFor(1f);
        Lightning lightning = bolt.GetComponent<Lightning>();
        LineRenderer line = bolt.GetComponent<LineRenderer>();
        Assert.Equal(-7f, bolt.transform.position.y, 1);
        Assert.Equal(4.2f, line.GetPosition(0).x, 3);
        Assert.Equal(lightning.endTransform.position - lightning.startTransform.position, line.GetPosition(1) - line.GetPosition(0));
    }
}
