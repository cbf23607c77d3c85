using Newtonsoft.Json;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The battle scene against the computer opponent: notes, HP, results, emoticons, popups and the stage panel.
public class BattleTests
{
    // Developer login up to the lobby's matching link, as the README session does.
    static void Lobby(GameHost host)
    {
        host.Server.Options.AiMatchDelay = TimeSpan.Zero;
        host.EnterLobby();
    }

    // A rank match against the computer up to the countdown; `map` stands in for the downloaded note map.
    static GameScenes_UI_Manager Battle(GameHost host, string map, bool play = true)
    {
        Lobby(host);
        NoteDownLoad.mapText = map;
        host.Click("Fight/rankMatchButton");
        Assert.True(host.RunUntil(() => host.Find<Text>("Main Camera/count")?.text == "3", 15f), "no countdown");
        GameScenes_UI_Manager ui = host.Find<GameScenes_UI_Manager>("Main Camera");
        Assert.True(!play || host.RunUntil(() => ui.count.activeSelf == false, 5f));
        return ui;
    }

    static Note Note(GameHost host, Note_Manager field, string name, float y = -2f) // once it is below y
    {
        Note note = null;
        Assert.True(host.RunUntil(() => (note = field.activeNoteEventList.OfType<Note>().FirstOrDefault(n => n.name == name)) != null, 5f));
        Assert.True(host.RunUntil(() => note.transform.position.y < y, 5f));
        return note;
    }

    static Vector2 Screen(Component c) { return new Vector2(c.transform.position.x * 100f + 540f, c.transform.position.y * 100f + 960f); }

    static void Touch(GameHost host, Component c, float dx = 0f)
    {
        HostUi.Touch(Screen(c).x, Screen(c).y, dx);
        host.RunFor(0.1f);
    }

    // What the battle server received, with the message's inner quotes as '.
    static bool Sent(GameHost host, string part) { return host.Server.BattleReceived.Any(l => l.Replace("\\\"", "'").Contains(part)); }

    // Two notes far apart: the first is missed, then the field stays quiet.
    const string Quiet = "60\n2\nNote_One,4,0\nNote_One,59,0\n";

    static string Message(int protocol, object message) { return JsonConvert.SerializeObject(new { protocol_id = protocol, user_id = "u-1001", message = message as string ?? JsonConvert.SerializeObject(message) }); }

    static Revenge_popup RevengeBar(GameScenes_UI_Manager ui) { return ui.RevengWinPopup.GetComponent<Result_Popup>().revengePopup; }

    static string Popup() { return HostUi.Popups().Select(p => p.name).Single(n => n.EndsWith("Popup")); }

    [Fact]
    public void BattleClearsEachNoteKindThenWinRewardsAndLevelUpLeadToLobby()
    {
        using GameHost host = new GameHost();
        host.Server.Options.AiAccuracy = 0;
        host.Server.Store.GetUser("u-1001").MagnetPoint = 90;
        host.Server.Store.GetUser("u-1001").Level = 1;
        GameScenes_UI_Manager ui = Battle(host, "30\n6\nNote_One,4,0\nNote_Left,8,1\nNote_Right,12,2\nNote_Twin,16,0,0,3\nNote_Long,20,1,3,1\nNote_One,24,3\n");
        Note_Manager field = ui.note_Manager_Player;
        Assert.True(Sent(host, "'stage_level':0, 'map_id':0 }"));
        Assert.Equal(Local_UGUI_Text.language_ui_text["stage1"] + "1", ui.stageNameText.text);
        Assert.Equal(("RookieBot", "50"), (ui.opponentNameText.text, ui.opponentMagPointText.text));

        // Rows past the first batch are placed once the scrolled rows reach its limit, above the top of the screen (9.6).
        Assert.True(host.RunUntil(() => field.createNoteRow == 20, 5f));
        Assert.Contains(field.activeNoteEventList, n => n is Note_Twin);
        Note_Twin twin = Note(host, field, "Note_Twin", 21f).GetComponent<Note_Twin>();
        Assert.True(twin.transform.position.y > 9.6f);
        Assert.Equal(4.05f, twin.right_Note_TouchPoint.transform.position.x, 2);
        Note one = Note(host, field, "Note_One");
        Touch(host, one);
        Assert.Equal((NOTE_STATE.CLEAR, "5"), (one.note_state, ui.text_noteCnt.text));
        Assert.NotNull(host.Find("TouchEffect"));
        // A tap on a slide note does nothing, nor does a later swipe of that finger on empty space.
        Note left = Note(host, field, "Note_Left");
        Touch(host, left);
        HostUi.Touch(1000f, 1700f, -100f);
        host.RunFor(0.1f);
        Assert.Equal(NOTE_STATE.NORMAL, left.note_state);
        Touch(host, left, -100f);
        Assert.Equal(NOTE_STATE.CLEAR, left.note_state);
        Note right = Note(host, field, "Note_Right");
        Touch(host, right, 100f);
        Assert.Equal(NOTE_STATE.CLEAR, right.note_state);
        Assert.True(host.RunUntil(() => twin.transform.position.y < -2f, 5f));
        // One end let go and pressed again at once stays held after the release's grace time (0.2 s).
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended, TouchPhase.Began })
        {
            Input.InjectTouch(1, phase, Screen(twin.right_Note_TouchPoint));
            host.RunFor(0.1f);
        }
        host.RunFor(0.2f);
        Touch(host, twin.left_Note_TouchPoint);
        Assert.Equal(NOTE_STATE.CLEAR, twin.note_state);
        Note_Long hold = Note(host, field, "Note_Long").GetComponent<Note_Long>();
        Input.InjectTouch(2, TouchPhase.Began, Screen(hold));
        host.RunFor(0.7f);
        Assert.Equal((NOTE_STATE.CLEAR, "1"), (hold.note_state, ui.text_noteCnt.text));
        Touch(host, Note(host, field, "Note_One"));

        // The computer (set to clear nothing) misses each note the player plays, 10 HP each: a perfect win (the cleared
        // slide notes still report the end line).
        Assert.True(host.RunUntil(() => host.Find("winPopup") != null, 8f));
        Assert.Equal(new[] { "noteEffectAudioClips0", "noteEffectAudioClips1", "noteEffectAudioClips3", "noteEffectAudioClips4" }, field.leftAudioSource.played);
        Assert.Equal(new[] { "noteEffectAudioClips2", "noteEffectAudioClips5" }, field.rightAudioSource.played);
        Assert.Equal(("0", "300", "240", 6), (ui.text_noteCnt.text, ui.userInfo_UI_Player.text_hp.text, ui.userInfo_UI_Enemy.text_hp.text, ui.note_Manager_Enemy.MissedNoteCnt));
        Assert.True(ui.image_rowCntCircle.fillAmount < 1f);
        Assert.True(Sent(host, "'y':24.0},'noteState':1") && Sent(host, "'y':16.0},'noteState':1") && Sent(host, "{'hp':300,'noteCnt':0}"));
        Assert.False(Sent(host, "'y':16.0},'noteState':2"));

        // Rewards go into the player's data; next shows the level-up panel with the new level's cards, then the lobby.
        Result_Popup result = host.Find<Result_Popup>("winPopup");
        User user = host.Server.Store.GetUser("u-1001");
        Assert.Equal(("+20", "+50", "x1", "+1", true), (result.magnetPointText.text, result.coinText.text, result.cardCntText.text, result.mapPieceCntText.text, result.perfectObject.activeSelf));
        Assert.Equal((110, user.Coins, 11, 11), (UserData.userInfo.MagnetPoint, UserData.userInfo.CoinCount, UserData.userInfo.MapCount, user.Maps));
        Assert.All(user.Cards, c => Assert.Equal(c.Value, UserData.userCharacterList.Single(u => u.CharacterName == c.Key).CardCount));
        Assert.Contains(UserData.userGetChestBoxList, c => c.invenIdx == 2 && c.chestId == user.Chests[1]);
        Assert.True(host.RunUntil(() => host.Find("nextButton") != null, 2f));
        host.Click("nextButton");
        host.RunFor(0.1f);
        Level_Up levelUp = host.Find<Level_Up>("Level_Up");
        Assert.Equal(("2", 1), (levelUp.level_top.text, levelUp.cardListObject.transform.childCount));
        host.Click("nextButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 5f));
    }

    [Fact]
    public void MissedNotesLoseToAComputerThatClearsThem()
    {
        using GameHost host = new GameHost();
        host.Server.Options.AiAccuracy = 1;
        GameScenes_UI_Manager ui = Battle(host, "12\n2\nNote_One,4,0\nNote_One,5,3\n");
        // The computer (set to clear everything) clears on its field each note the player misses; the lower HP loses.
        Assert.True(host.RunUntil(() => host.Find("losePopup") != null, 8f));
        Assert.Equal(new[] { "missNoteAudioClip" }, ui.note_Manager_Player.rightAudioSource.played);
        Assert.Equal(("280", "300", 2, 0), (ui.userInfo_UI_Player.text_hp.text, ui.userInfo_UI_Enemy.text_hp.text, ui.note_Manager_Enemy.RemovedNoteCnt, ui.note_Manager_Enemy.MissedNoteCnt));
        Assert.True(Sent(host, "'y':5.0},'noteState':2") && Sent(host, "{'hp':280,'noteCnt':0}"));
    }

    [Fact]
    public void PauseForfeitsAndTheLossLowersTheLevelOnTheLevelPanel()
    {
        using GameHost host = new GameHost();
        host.Server.Store.GetUser("u-1001").MagnetPoint = 100;
        Battle(host, Quiet);
        Application.SendPause(true);
        Assert.True(host.RunUntil(() => host.Find("losePopup") != null, 5f));
        Assert.True(Sent(host, "\"protocol_id\":8,"));
        Assert.Equal(("-10", 90), (host.Find<Result_Popup>("losePopup").magnetPointText.text, UserData.userInfo.MagnetPoint));
        // Left alone, the popup goes on after 5 s as next does: the level is saved and the level panel shown.
        Assert.True(host.RunUntil(() => host.Find("Level_Down") != null, 5.5f));
        host.RunFor(0.1f);
        Assert.Equal(1, UserData.userInfo.UserLevel);
        Level_Up levelDown = host.Find<Level_Up>("Level_Down");
        Assert.Equal(("1", "tx_leveldown", 0), (levelDown.level_top.text, levelDown.imageText.sprite.name, levelDown.cardListObject.transform.childCount));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SilenceOrALostLinkDuringPlayShowsTheDisconnectionPopup(bool lostLink)
    {
        using GameHost host = new GameHost();
        GameScenes_UI_Manager ui = Battle(host, Quiet);
        if (lostLink)
            host.Server.Dispose();
        else
        {
            Assert.True(host.RunUntil(() => Sent(host, "'noteState':2"), 5f));
            host.RunFor(4.7f);
            Assert.Null(host.Find("disconnectionPopup"));
        }
        Assert.True(host.RunUntil(() => host.Find("disconnectionPopup") != null, 1f));
        Assert.True(ui.centerBlock.activeSelf);
    }

    [Fact]
    public void NoOpponentDataShowsTheOpponentMissingPopupWhoseButtonGoesToTheLobby()
    {
        using GameHost host = new GameHost();
        host.EnterLobby();
        host.Server.Options.AiMatchDelay = TimeSpan.FromSeconds(10);
        host.Click("Fight/rankMatchButton");
        // The matched player never links to the battle server, so the server holds back the opponent's data.
        using MatchingTests.Rival rival = new MatchingTests.Rival(host.Server.MatchingPort);
        rival.Send("DATA");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "02_Game", 10f));
        host.RunFor(4.5f);
        Assert.Null(host.Find("disconnectionOpponentPopup"));
        Assert.True(host.RunUntil(() => host.Find("disconnectionOpponentPopup") != null, 1f));
        // The opponent leaving before any START still ends in the win popup after the reason.
        host.Find<GameScenes_UI_Manager>("Main Camera").On_message(Message(6, new { game_result = 3 }));
        Assert.True(host.RunUntil(() => host.Find("winPopup") != null, 3.5f));
        host.Click("disconnectionOpponentPopupButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 5f));
    }

    [Fact]
    public void ClearedAndMissedNotesCostHpAndGameEndShowsThePopupOfTheBattleType()
    {
        using GameHost host = new GameHost();
        GameScenes_UI_Manager ui = Battle(host, Quiet, false);
        // Emoticons: the player's goes to the server and shows at once; the opponent's shows on the other side.
        host.Click("Emoticon/emoticonButtons3");
        host.RunFor(0.3f);
        Assert.Contains(host.Server.BattleReceived, l => l.StartsWith("{\"protocol_id\":12,") && l.EndsWith("\"message\":\"3\"}"));
        Assert.Equal((true, false), (ui.emoticon.playerEmoticon.gameObject.activeSelf, ui.emoticon.enemyEmoticon.gameObject.activeSelf));
        ui.On_message(Message(12, "2"));
        Assert.True(ui.emoticon.enemyEmoticon.gameObject.activeSelf);
        Assert.True(host.RunUntil(() => !ui.count.activeSelf, 5f));

        // A note missed on one side and cleared or missed on the other costs the missing side 10 HP.
        Slider hp = ui.userInfo_UI_Player.slider_hp, enemyHp = ui.userInfo_UI_Enemy.slider_hp;
        Vector2 note = new Vector2(1, 7);
        NOTE_STATE C = NOTE_STATE.CLEAR, E = NOTE_STATE.ENDLINE;
        foreach ((bool playerFirst, NOTE_STATE mine, NOTE_STATE theirs, int left, int enemyLeft) in new[] { (true, C, E, 300, 290), (false, E, C, 290, 300), (true, E, E, 290, 290), (false, C, C, 300, 300) })
        {
            hp.value = enemyHp.value = 300;
            ui.playerClearNoteList.Clear();
            ui.enemyClearNoteList.Clear();
            ui.ClearNoteManager(playerFirst, note, playerFirst ? mine : theirs, 5);
            ui.ClearNoteManager(!playerFirst, note, playerFirst ? theirs : mine, 5);
            Assert.Equal((left, enemyLeft), ((int)hp.value, (int)enemyHp.value));
        }
        ui.enemyClearNoteList.Clear();
        ui.playerClearNoteList.Clear();
        ui.ClearNoteManager(true, note, E, 5);
        ui.ClearNoteManager(false, new Vector2(1, 8), C, 5);
        Assert.Equal((1, 1), (ui.playerClearNoteList.Count, ui.enemyClearNoteList.Count));
        // Each loss is reported; at 50 the warning shows, at 0 the notes stop and the server ends the game.
        hp.value = 60;
        ui.ClearNoteManager(true, new Vector2(1, 8), E, 5);
        Assert.True(ui.warning.activeSelf);
        hp.value = 10;
        ui.ClearNoteManager(false, note, C, 4);
        Assert.Equal(Vector2.zero, ui.note_Manager_Player.lineHeapTransform.GetComponent<Rigidbody2D>().velocity);
        Assert.True(host.RunUntil(() => host.Find("losePopup") != null, 3f));
        Assert.True(Sent(host, "{'hp':50,'noteCnt':5}") && Sent(host, "{'hp':0,'noteCnt':4}"));
        ui.losePopup.SetActive(false);

        // GAME_END: the popup per battle type and result; rewards add up (points not below 0, map pieces up to 20, cards up to 1000).
        int revenge = UserData.userInfo.RevengePoint;
        string[,] popups = { { "winPopup", "losePopup", "drawPopup" }, { "storyWinPopup", "nonLosePopup", "nonDrawPopup" }, { "RevengWinPopup", "RevengLosePopup", "nonDrawPopup" }, { "nonWinPopup", "nonLosePopup", "nonDrawPopup" } };
        BATTLE_TYPE[] types = { BATTLE_TYPE.N, BATTLE_TYPE.S, BATTLE_TYPE.R, BATTLE_TYPE.F };
        for (int t = 0; t < 4; t++)
            for (int r = 0; r < 3; r++)
            {
                GameData.battleType = types[t];
                ui.On_message(Message(6, new { game_result = r, magnet_point = -1000, coin = 5, map_piece = 30, revenge_point = 3, get_card_name = "EnGoon", get_card_cnt = 2000 }));
                Assert.Equal(popups[t, r], Popup());
                if (t == 2 && r == 0)
                    Assert.True(RevengeBar(ui).chestList[(revenge + 3) / 3 - 1].GetCurrentAnimatorStateInfo(0).IsName("Chest"));
                host.Find(popups[t, r]).SetActive(false);
            }
        Assert.Equal((0, 20, 1000), (UserData.userInfo.MagnetPoint, UserData.userInfo.MapCount, UserData.userCharacterList.Single(c => c.CharacterName == "EnGoon").CardCount));
        Assert.Equal((revenge + 3) + "/12", RevengeBar(ui).revengeCntText.text);
        Assert.Equal(revenge + 6, UserData.userInfo.RevengePoint);
        // The bar's large slots are 2, 5, 8 and 11: the slots past the new count are blanked to their size, and a
        // zero gain clears a full bar and its count.
        Revenge_popup bar = RevengeBar(ui);
        foreach (string sprite in new[] { "large_pt", "small_pt", "blankLarge_pt", "blankSmall_pt" })
            typeof(Revenge_popup).GetField(sprite).SetValue(bar, Resources.Load<Sprite>("UI/" + sprite));
        Func<int, string> slots = from => string.Join(",", bar.pointImageList.Skip(from).Select(i => i.sprite?.name.Replace("_pt", "")));
        GameData.battleType = BATTLE_TYPE.R;
        UserData.userInfo.RevengePoint = 3;
        ui.On_message(Message(6, new { game_result = 0, revenge_point = 3 }));
        Assert.Equal(("blankSmall,blankSmall,blankLarge,blankSmall,blankSmall,blankLarge", "6/12"), (slots(6), bar.revengeCntText.text));
        ui.RevengWinPopup.SetActive(false);
        UserData.userInfo.RevengePoint = 12;
        ui.On_message(Message(6, new { game_result = 0, revenge_point = 0 }));
        Assert.True(host.RunUntil(() => slots(0) == string.Join(",", Enumerable.Repeat("blankSmall,blankSmall,blankLarge", 4)), 2.5f));
        ui.RevengWinPopup.SetActive(false);

        // The opponent leaving or dropping: the reason first, then the win popup.
        GameData.battleType = BATTLE_TYPE.N;
        foreach ((int result, string reason) in new[] { (3, "opponent_go_out"), (4, "opponent_disconnection") })
        {
            ui.On_message(Message(6, new { game_result = result }));
            host.RunFor(0.1f);
            Assert.Equal((Local_UGUI_Text.language_ui_text[reason], null), (ui.count.GetComponent<Text>().text, host.Find("winPopup")));
            Assert.True(host.RunUntil(() => host.Find("winPopup") != null, 3.1f));
            ui.winPopup.SetActive(false);
        }
        // A story result goes back to the story scene.
        GameData.battleType = BATTLE_TYPE.S;
        ui.On_message(Message(6, new { game_result = 0 }));
        Assert.True(host.RunUntil(() => host.Find("nextButton") != null, 2f));
        host.Click("nextButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "03_StoryScene", 5f));
        Assert.Equal(StoryType.AfterBattle, UserData.storyType);
    }

    [Fact]
    public void ComputerClearsTheCharmsAndIceBlocksCastOnItsSide()
    {
        using GameHost host = new GameHost();
        User user = host.Server.Store.GetUser("u-1001");
        user.Deck[0] = "Gangsi";
        user.Cards["Gangsi"] = 1;
        GameScenes_UI_Manager ui = Battle(host, Quiet);
        Note_Manager computer = ui.note_Manager_Enemy;
        RalvilorData.difficulty = AIDifficulty.Hard;
        AiController ai = computer.gameObject.AddComponent<AiController>();
        host.Click("SkillButton0");
        host.Click("SkillButton2");
        Func<string, int> shown = name => HostUi.Active().Count(g => g.name == name);
        Assert.True(host.RunUntil(() => shown("Amulet(Clone)") == 1 && shown("IceBlock(Clone)") == 3, 3f));
        // The computer clears the charm, and ice blocks before they would melt by themselves (5 s).
        Assert.True(host.RunUntil(() => shown("Amulet(Clone)") == 0 && shown("IceBlock(Clone)") < 3, 3f));
        // It plays at the chosen difficulty: Hard touches with three fingers.
        int fingers = GameHost.F<int>(ai, "maxFingerNumber");
        RalvilorData.difficulty = AIDifficulty.Easy;
        Assert.Equal(3, fingers);
        // AiController takes the notes it sees off the field's list but touches none (no note is ever NO_TOUCH).
        Assert.Empty(computer.createdNotes);
        Assert.All(computer.activeNoteEventList, n => Assert.Equal(NOTE_STATE.NORMAL, n.GetNoteState()));
    }

    [Fact]
    public void StagePanelWritesStageAndMapWhenClosed()
    {
        using GameHost host = new GameHost();
        Lobby(host);
        Assert.Equal("0", host.Find<InputField>("StageSetting/map_id_text").text);
        host.Type("StageSetting/stage_level_text", "1");
        host.Type("StageSetting/map_id_text", "2");
        host.Click("StageSetting/closeButton");
        Assert.Equal((1, 2), (NoteDownLoad.stage_level, NoteDownLoad.map_id));
        // Convert refuses an empty field, as it does text that is not a number: nothing is written.
        host.Type("StageSetting/stage_level_text", "");
        host.Type("StageSetting/map_id_text", "3");
        host.Click("StageSetting/closeButton");
        Assert.Equal((1, 2), (NoteDownLoad.stage_level, NoteDownLoad.map_id));
    }
}
