using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J18 skills: a rank match against the computer with the decks a test needs. A second link in the same battle
// room plays the opponent's hand: the server relays its skill lines to this client as the opponent's.
public class SkillTests
{
    const string Me = "u-1001";

    static GameHost Battle(string[] deck, string[] opponent, int cards, string map = null)
    {
        GameHost host = new GameHost();
        host.Server.Options.AiMatchDelay = TimeSpan.Zero;
        lock (host.Server.Store.Sync)
        {
            User user = host.Server.Store.GetUser(Me);
            user.Deck = deck;
            foreach (string card in deck)
                user.Cards[card] = cards;
            foreach (AiOpponent bot in host.Server.Store.AiPool)
                bot.Cards = opponent;
        }
        host.EnterLobby(Me);
        // `map` stands in for the downloaded note map.
        NoteDownLoad.mapText = map ?? NoteDownLoad.mapText;
        host.Click("Fight/rankMatchButton");
        Assert.True(host.RunUntil(() => host.Find("Main Camera/count") != null, 15f));
        Assert.True(host.RunUntil(() => host.Find("Main Camera/count") == null, 15f));
        host.RunFor(0.1f);
        return host;
    }

    static void Opponent(TcpClient link, int index, SKILL_STATE state, int command)
    {
        string message = JsonUtility.ToJson(new NetSkillData(index, state, command));
        link.GetStream().Write(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(
            new { protocol_id = 11, user_id = "bot", battle_id = GameData.matchData.battleID, message }) + "\n"));
    }

    // The skill lines this client sent to the battle server.
    static List<NetSkillData> Sent(GameHost host, SKILL_STATE state)
    {
        return host.Server.BattleReceived.Select(JObject.Parse).Where(j => (int)j["protocol_id"] == 11 && (string)j["user_id"] == Me)
            .Select(j => JsonUtility.FromJson<NetSkillData>((string)j["message"])).Where(d => d.skillState == state).ToList();
    }

    // Active objects named prefix… on one field: the player's around x 0, the opponent's view around x 20.
    static List<Transform> On(bool enemyView, string prefix)
    {
        return EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy && g.name.StartsWith(prefix) && g.transform.position.x > 10 == enemyView)
            .Select(g => g.transform).ToList();
    }

    // Cell n of the skill grid (row n % 5, column n / 5) on the field whose view starts at viewX.
    static Vector3 Cell(int n, float viewX = 0f) { return new Vector3(viewX - 6.3f + n / 5 * 4.2f, -9.7f + n % 5 * 3.6f, -0.2f); }

    static void Tap(Vector3 world) { HostUi.Touch(world.x * 100f + 540f, world.y * 100f + 960f, 0f); }

    // Whether the calls return within 5 s (on a background thread, so a search that never ends fails the test).
    static bool Returns(Action calls)
    {
        Thread thread = new Thread(() => calls()) { IsBackground = true };
        thread.Start();
        return thread.Join(5000);
    }

    [Fact]
    public void CastGoesFromTheButtonThroughTheServerEchoToTheField()
    {
        using GameHost host = Battle(new[] { "EnGoon", "EsYang", "MagSilver" }, new[] { "EnGoon", "EsYang", "MagSilver" }, 2);
        Skill_Button ice = host.Find<Skill_Button>("SkillButton2");
        Assert.Equal("2", ice.skillCnt.text);
        Assert.False(ice.skillCooldownTimeImage.gameObject.activeSelf);

        host.Click("SkillButton2");
        Assert.Equal("1", ice.skillCnt.text);
        host.RunFor(0.5f);
        // The cover fills back over the 10 s cooldown in 0.1 s steps.
        float steps = (1f - ice.skillCooldownTimeImage.fillAmount) * 100f;
        Assert.True(ice.skillCooldownTimeImage.gameObject.activeSelf);
        Assert.InRange(steps, 4.99f, 7.01f);
        Assert.Equal(Math.Round(steps), steps, 2);

        // The button only sends; the echo plays the voice and animation, then the blocks after a second.
        Assert.True(host.RunUntil(() => host.Find<AudioSource>("effectSound").played.Contains("MagSilver_attack"), 2f));
        NetSkillData cast = Assert.Single(Sent(host, SKILL_STATE.SKILL_BUTTON_TOUCH));
        Assert.Equal(2, cast.index);
        int[] cells = { cast.commandData % 100, cast.commandData / 100 % 100, cast.commandData / 10000 };
        Assert.Equal(3, cells.Where(c => c < 20).Distinct().Count());
        Assert.True(host.Find<Animator>("player2").GetCurrentAnimatorStateInfo(0).IsName("attack"));
        Assert.True(host.RunUntil(() => On(true, "IceBlock(").Count == 3, 3f));
        Assert.Equal(cells.Select(c => Cell(c, 20f).ToString()).OrderBy(p => p), On(true, "IceBlock(").Select(t => t.position.ToString()).OrderBy(p => p));
        Assert.Empty(On(false, "IceBlock("));

        // Casts that leave fewer free cells than blocks (3) do nothing rather than search on.
        Ice_Block_Manager iceCells = host.Find<Ice_Block_Manager>("EnemyField");
        Assert.True(Returns(() => { for (int i = 0; i < 7; i++) iceCells.StartSkillEvent(2, 5f); }), "cell search never ends");
    }

    // Map: three notes (a left and a right one among them) placed at the start, four more placed after 20 rows.
    const string SmallMap = "40\n7\nNote_One,4,0\nNote_Left,5,1\nNote_Right,6,2\nNote_One,21,0\nNote_One,22,1\nNote_One,23,2\nNote_One,24,3\n";

    [Fact]
    public void DefendSkillsAndTheOpponentsCastsOnThePlayersField()
    {
        using GameHost host = Battle(new[] { "EsYang", "EnGoon", "Slime_2" }, new[] { "EnGoon", "MagX", "MagSilver" }, 1, SmallMap);
        Note_Manager field = host.Find<Note_Manager>("Main Camera");
        using TcpClient bot = new TcpClient("127.0.0.1", host.Server.BattlePort);
        // A passive skill stays covered.
        Assert.True(host.Find<Skill_Button>("SkillButton2").skillCooldownTimeImage.gameObject.activeSelf);

        // The opponent's mirror: lane n goes to 3 - n and left and right notes trade places.
        Opponent(bot, 1, SKILL_STATE.SKILL_BUTTON_TOUCH, 0);
        Assert.True(host.RunUntil(() => field.activeNoteEventList.Any(n => n.GetTransform().name == "Note_Right" && n.GetNoteLineAndRow().x == 1), 3f));
        Assert.Equal(new[] { "Note_One@Line3", "Note_Right@Line2", "Note_Left@Line1" },
            field.activeNoteEventList.OrderBy(n => n.GetNoteLineAndRow().y).Select(n => n.GetTransform().name + "@" + n.GetTransform().parent.name));

        // Bomb (count 5) clears the three notes there are, with its blast over the caster; its slot has no cards
        // left and stays covered, and the cover takes a press.
        host.Click("SkillButton0");
        Assert.True(host.RunUntil(() => field.RemovedNoteCnt == 3, 2f));
        Assert.Equal("4", host.Find<Text>("text_noteCnt").text);
        Assert.Equal(host.Find("player0").transform.position, host.Find("BombEffectObject(Clone)").transform.position);
        host.RunFor(0.2f);
        Assert.True(host.Find<Skill_Button>("SkillButton0").skillCooldownTimeImage.gameObject.activeSelf);
        host.Click("SkillButton0");
        Assert.Equal("0", host.Find<Skill_Button>("SkillButton0").skillCnt.text);
        // The player's shield (slot 1) waits for the next notes; the cleared ones pass it.
        host.Click("SkillButton1");

        // The opponent's shield: two casts of 3 charges are capped at 5; a reported hit leaves 4.
        Opponent(bot, 0, SKILL_STATE.SKILL_BUTTON_TOUCH, 0);
        Opponent(bot, 0, SKILL_STATE.SKILL_BUTTON_TOUCH, 0);
        Assert.True(host.RunUntil(() => On(true, "Piece").Count == 5, 2f));
        Opponent(bot, 0, SKILL_STATE.USER_DEFEND_TOUCH, 4);
        Assert.True(host.RunUntil(() => On(true, "Piece").Count == 4, 2f));

        // The opponent's ice command 305 packs the cells 5, 3 and 0.
        Opponent(bot, 2, SKILL_STATE.SKILL_BUTTON_TOUCH, 305);
        Assert.True(host.RunUntil(() => On(false, "IceBlock(").Count == 3, 3f));
        Assert.Equal(new[] { Cell(0), Cell(5), Cell(3) }.Select(p => p.ToString()).OrderBy(s => s),
            On(false, "IceBlock(").Select(t => t.position.ToString()).OrderBy(s => s));
        // A block tapped early goes back to the pool; the next cast (cells 9, 8, 1) that reuses it keeps it its own 5 s.
        Tap(Cell(3));
        host.RunFor(0.6f);
        Opponent(bot, 2, SKILL_STATE.SKILL_BUTTON_TOUCH, 10809);
        Assert.True(host.RunUntil(() => On(false, "IceBlock(").Count == 5, 3f));
        Assert.True(host.RunUntil(() => On(false, "IceBlock(").Count < 5, 5f));
        host.RunFor(0.5f);
        Assert.Equal(3, On(false, "IceBlock(").Count);

        // The shield blocks three of the next four and reports the charges left under its slot; the last is missed.
        Assert.True(host.RunUntil(() => field.MissedNoteCnt == 1, 8f));
        Assert.Equal(7, field.RemovedNoteCnt);
        Assert.Equal(new[] { "1:2", "1:1", "1:0" }, Sent(host, SKILL_STATE.USER_DEFEND_TOUCH).Select(d => d.index + ":" + d.commandData));
        Assert.Empty(On(false, "Shield("));
    }

    [Fact]
    public void AttackSkillsOnBothFieldsFollowTheOtherSide()
    {
        string[] deck = { "Slime", "Gangsi", "RussianWrestler" };
        using GameHost host = Battle(deck, deck, 2);
        Note_Manager field = host.Find<Note_Manager>("Main Camera");
        using TcpClient bot = new TcpClient("127.0.0.1", host.Server.BattlePort);

        // The opponent's charm in cell 7 and wall: a tap clears the charm and lifts the wall, and both are reported.
        Opponent(bot, 1, SKILL_STATE.SKILL_BUTTON_TOUCH, 7);
        Opponent(bot, 2, SKILL_STATE.SKILL_BUTTON_TOUCH, 0);
        Assert.True(host.RunUntil(() => On(false, "Amulet(").Count == 1 && On(false, "Wall02").Count == 1, 3f));
        Assert.Equal("(-2.1, -2.5, -0.2)", On(false, "Amulet(")[0].position.ToString());
        Tap(Cell(7));
        Assert.True(host.RunUntil(() => On(false, "Amulet(").Count == 0, 2f));
        // Notes scroll under the wall without being cleared by it.
        host.RunFor(2f);
        Assert.True(field.MissedNoteCnt > 0);
        Assert.Equal(field.MissedNoteCnt, field.RemovedNoteCnt);
        Transform wall = On(false, "Wall02")[0];
        Tap(wall.position);
        Assert.True(host.RunUntil(() => Sent(host, SKILL_STATE.SOMEON_ATTACK_TOUCH).Count == 2, 1f));
        Assert.Equal(-7f, wall.position.y, 3);
        Assert.Equal(new[] { "1:7", "2:2" }, Sent(host, SKILL_STATE.SOMEON_ATTACK_TOUCH).Select(d => d.index + ":" + d.commandData));

        // The opponent's paint: only the caster picks cells, and the cells it sends splash this field.
        Opponent(bot, 0, SKILL_STATE.SKILL_BUTTON_TOUCH, 0);
        host.RunFor(1.5f);
        Opponent(bot, 0, SKILL_STATE.SOMEON_ATTACK_EVENT, 12);
        Assert.True(host.RunUntil(() => On(false, "PaintParticle").Any(t => t.position == (Vector3)(Vector2)Cell(12)), 2f));
        Assert.Empty(Sent(host, SKILL_STATE.SOMEON_ATTACK_EVENT));

        // The player's own charm, wall and paint on the opponent's view: the opponent's reports clear and lift them.
        host.Click("SkillButton1");
        host.Click("SkillButton2");
        host.Click("SkillButton0");
        Assert.True(host.RunUntil(() => On(true, "Amulet(").Count == 1 && On(true, "Wall02").Count == 1, 3f));
        int charm = Sent(host, SKILL_STATE.SKILL_BUTTON_TOUCH).Single(d => d.index == 1).commandData;
        Assert.Equal(Cell(charm, 20f).ToString(), On(true, "Amulet(")[0].position.ToString());
        Opponent(bot, 1, SKILL_STATE.SOMEON_ATTACK_TOUCH, charm);
        Opponent(bot, 2, SKILL_STATE.SOMEON_ATTACK_TOUCH, 2);
        Assert.True(host.RunUntil(() => On(true, "Amulet(").Count == 0, 1f));
        Assert.Equal(-7f, On(true, "Wall02")[0].position.y, 3);
        // Paint sends a cell every 0.5 s of its 3 s.
        Assert.True(host.RunUntil(() => Sent(host, SKILL_STATE.SOMEON_ATTACK_EVENT).Count == 6, 4f));

        // Charms picked for all 20 slots but not yet shown: a further cast does nothing rather than search on.
        Amulet_Manager charms = host.Find<Amulet_Manager>("EnemyField");
        Assert.True(Returns(() => { for (int i = 0; i < 21; i++) charms.StartSkillEvent(1, 0f); }), "slot search never ends");
    }
}
