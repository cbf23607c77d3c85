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
        PlayerPrefs.SetInt("Tutorial", 1);
        host.Server.Options.AiMatchDelay = TimeSpan.Zero;
        host.Load("TempIntro");
        host.RunFor(0.1f);
        host.Type("idInput", "u-1001");
        host.Type("nameInput", "Tester");
        foreach (string server in new[] { "battle", "matching", "web" })
            host.Type(server + "IpInput", "127.0.0.1");
        host.Type("battlePortInput", host.Server.BattlePort.ToString());
        host.Type("matchingPortInput", host.Server.MatchingPort.ToString());
        host.Type("webPortInput", host.Server.WebPort.ToString());
        host.Click("startButton");
        Assert.True(host.RunUntil(() => host.Server.MatchingReceived.Any(l => l.Contains("\"protocol\":\"CONNECT\"")), 15f));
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

    static Note Note(GameHost host, Note_Manager field, string name, float y = -2f)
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

    static NOTE_STATE State(Note note) { return note.note_state; }

    // What the battle server received, with the message's inner quotes as '.
    static bool Sent(GameHost host, string part) { return host.Server.BattleReceived.Any(l => l.Replace("\\\"", "'").Contains(part)); }

    static string Popup() { return HostUi.Popups().Select(p => p.name).Single(n => n.EndsWith("Popup")); }

    [Fact]
    public void BattleClearsEachNoteKindThenWinRewardsAndLevelUpLeadToLobby()
    {
        using GameHost host = new GameHost();
        host.Server.Store.GetUser("u-1001").MagnetPoint = 90;
        host.Server.Store.GetUser("u-1001").Level = 1;
        GameScenes_UI_Manager ui = Battle(host, "30\n6\nNote_One,4,0\nNote_Left,8,1\nNote_Right,12,2\nNote_Twin,16,0,0,3\nNote_Long,20,1,3,1\nNote_One,24,3\n");
        Note_Manager field = ui.note_Manager_Player;
        Assert.True(Sent(host, "'stage_level':0, 'map_id':0 }"));
        Assert.Equal(Local_UGUI_Text.language_ui_text["stage1"] + "1", ui.stageNameText.text);
        Assert.Equal(("RookieBot", "50"), (ui.opponentNameText.text, ui.opponentMagPointText.text));

        // Rows past the first batch are placed later, above the top of the screen (9.6).
        Note_Twin twin = Note(host, field, "Note_Twin", 21f).GetComponent<Note_Twin>();
        Assert.True(twin.transform.position.y > 9.6f);
        Assert.Equal(4.05f, twin.right_Note_TouchPoint.transform.position.x, 2);
        Note one = Note(host, field, "Note_One");
        Touch(host, one);
        Assert.Equal((NOTE_STATE.CLEAR, "5"), (State(one), ui.text_noteCnt.text));
        // A tap on a slide note does nothing, nor does a later swipe of that finger on empty space.
        Note left = Note(host, field, "Note_Left");
        Touch(host, left);
        HostUi.Touch(1000f, 1700f, -100f);
        host.RunFor(0.1f);
        Assert.Equal(NOTE_STATE.NORMAL, State(left));
        Touch(host, left, -100f);
        Assert.Equal(NOTE_STATE.CLEAR, State(left));
        Note right = Note(host, field, "Note_Right");
        Touch(host, right, 100f);
        Assert.Equal(NOTE_STATE.CLEAR, State(right));
        Assert.True(host.RunUntil(() => twin.transform.position.y < -2f, 5f));
        Input.InjectTouch(1, TouchPhase.Began, Screen(twin.right_Note_TouchPoint));
        Touch(host, twin.left_Note_TouchPoint);
        Assert.Equal(NOTE_STATE.CLEAR, twin.note_state);
        Note_Long hold = Note(host, field, "Note_Long").GetComponent<Note_Long>();
        Input.InjectTouch(2, TouchPhase.Began, Screen(hold));
        host.RunFor(0.7f);
        Assert.Equal((NOTE_STATE.CLEAR, "1"), (hold.note_state, ui.text_noteCnt.text));

        // The last note is missed; the computer plays no notes, so no HP changes, and the player wins.
        Assert.True(host.RunUntil(() => host.Find("winPopup") != null, 8f));
        Assert.Equal(new[] { "noteEffectAudioClips0", "noteEffectAudioClips1", "noteEffectAudioClips3", "noteEffectAudioClips4" }, field.leftAudioSource.played);
        Assert.Equal(new[] { "noteEffectAudioClips2", "missNoteAudioClip" }, field.rightAudioSource.played);
        Assert.Equal(("0", "300", "300"), (ui.text_noteCnt.text, ui.userInfo_UI_Player.text_hp.text, ui.userInfo_UI_Enemy.text_hp.text));
        Assert.True(ui.image_rowCntCircle.fillAmount < 1f);
        Assert.True(Sent(host, "'y':24.0},'noteState':2") && Sent(host, "'y':16.0},'noteState':1") && Sent(host, "{'hp':300,'noteCnt':0}"));
        Assert.False(Sent(host, "'y':16.0},'noteState':2"));

        // Rewards go into the player's data; next shows the level-up panel with the new level's cards, then the lobby.
        Result_Popup result = host.Find<Result_Popup>("winPopup");
        User user = host.Server.Store.GetUser("u-1001");
        Assert.Equal(("+20", "+50", "x1"), (result.magnetPointText.text, result.coinText.text, result.cardCntText.text));
        Assert.Equal((110, user.Coins), (UserData.userInfo.MagnetPoint, UserData.userInfo.CoinCount));
        Assert.All(user.Cards, c => Assert.Equal(c.Value, UserData.userDataList.Single(u => u.CharacterName == c.Key).CardCount));
        Assert.Contains(UserData.userGetChestBoxList, c => c.invenIdx == 2 && c.chestId == user.Chests[1]);
        Assert.True(host.RunUntil(() => host.Find("nextButton") != null, 2f));
        host.Click("nextButton");
        host.RunFor(0.1f);
        Level_Up levelUp = host.Find<Level_Up>("Level_Up");
        Assert.Equal(("2", 1), (levelUp.level_top.text, levelUp.cardListObject.transform.childCount));
        host.Click("nextButton");
        Assert.True(host.RunUntil(() => SceneManager.ActiveSceneName == "01_Lobby", 5f));
    }
}
