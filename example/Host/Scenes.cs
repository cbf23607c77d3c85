// The scenes the Unity editor would hold, built with SceneBuilder and wired by hand (host and tests share them).
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("TempIntro", TempIntro);
        SceneManager.RegisterScene("Intro", Intro);
        SceneManager.RegisterScene("01_Lobby", Lobby);
        SceneManager.RegisterScene("02_Game", Game);
        // Their scripts are not part of this project.
        SceneManager.RegisterScene("03_StoryScene", () => { });
        SceneManager.RegisterScene("Tutorial", () => { });
        // The project's 2D layer collision matrix: the Wall layer (8) does not touch the notes (Default layer).
        Physics2D.IgnoreLayerCollision(0, 8);
    }

    // Sets a serialized field, private ones too, as the inspector does.
    public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

    public static object Get(object target, string field) { return Field(target, field).GetValue(target); }

    static FieldInfo Field(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return f;
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // A new object with T; `before` may pre-size arrays or set fields that Fill must leave alone.
    static T Make<T>(string name, Transform parent = null, Action<T> before = null) where T : Component
    {
        return Add(SceneBuilder.CreateObject(name, parent), before);
    }

    static T Add<T>(GameObject go, Action<T> before = null) where T : Component
    {
        T c = go.AddComponent<T>();
        before?.Invoke(c);
        SceneBuilder.Fill(c);
        Sounds(c);
        return c;
    }

    // Inspector sounds: every empty AudioClip field (and array slot) gets the clip named after its field.
    static void Sounds(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(AudioClip) && f.GetValue(c) as AudioClip == null)
                    f.SetValue(c, Resources.Load<AudioClip>("Audio/" + f.Name));
                else if (f.GetValue(c) is AudioClip[] clips)
                    for (int i = 0; i < clips.Length; i++)
                        clips[i] ??= Resources.Load<AudioClip>("Audio/" + f.Name + i);
            }
    }

    static Transform Node(string name, Transform parent = null) { return SceneBuilder.CreateObject(name, parent).transform; }

    static GameObject Go(object o) { return o is GameObject g ? g : ((Component)o).gameObject; }

    static void Hide(params object[] objects)
    {
        foreach (object o in objects)
            Go(o).SetActive(false);
    }

    // Moves the objects of the `children` fields (arrays too) under the object of the `parent` field.
    static void Nest(object owner, string parent, params string[] children)
    {
        Transform p = Go(Get(owner, parent)).transform;
        foreach (string c in children)
            foreach (object o in Get(owner, c) is IEnumerable list ? list : new[] { Get(owner, c) })
                Go(o).transform.SetParent(p, false);
    }

    static Animator States(Animator animator, StateMachineBehaviour onExit, params (string name, float length)[] states)
    {
        foreach ((string name, float length) s in states)
            animator.states.Add(new AnimatorState { name = s.name, length = s.length, next = "" });
        if (onExit != null)
            animator.behaviours.Add(onExit);
        return animator;
    }

    static void Camera()
    {
        Camera camera = Make<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
    }

    static void Sound() { Make<SoundManager>("SoundManager"); }

    static void TempIntro()
    {
        TempIntro_Manager intro = Make<TempIntro_Manager>("TempIntro", Node("Canvas"));
        intro.noteDownLoad = Make<NoteDownLoad>("NoteDownLoad");
        intro.isMapDownLoad = true;
        Make<LoadTextData>("LoadTextData");
    }

    static void Intro()
    {
        Transform canvas = Node("Canvas");
        IntroScene_Manager scene = Make<IntroScene_Manager>("IntroScene", canvas);
        IntroPopup_Manager popup = Make<IntroPopup_Manager>("IntroPopup", canvas);
        Set(scene, "introPopup_Manager", popup);
        Set(popup, "introScene_Manager", scene);
        Nest(popup, "popupPanel", "popupTitleText", "noticePanel", "userNamePanel", "linkageFacebookPanel");
        Nest(popup, "noticePanel", "noticeText", "noticeCheckButton");
        Nest(popup, "userNamePanel", "userNameInput", "userNameCheckButton");
        Nest(popup, "linkageFacebookPanel", "linkageFacebookYesButton", "linkageFacebookNoButton");
        Sound();
        Make<FaceBookManager>("FaceBookManager");
    }

    static void Lobby()
    {
        Camera();
        Sound();
        Transform canvas = Node("Canvas");

        LobbyUI_Manager lobby = Make<LobbyUI_Manager>("LobbyUI", canvas);
        Make<Image>("Image_Coin", lobby.transform);

        MatchingManager matching = Make<NetworkManager>("MatchingManager").gameObject.AddComponent<MatchingManager>();
        Set(matching, "battleNetworkManager", Make<NetworkManager>("BattleNetworkManager", matching.transform));
        UI_LobbyFight fight = Make<UI_LobbyFight>("Fight", canvas);
        Set(fight, "matchingManager", matching);

        Story(canvas, (Text)Get(lobby, "mapText"));
        UI_Lobby_Setting setting = Make<UI_Lobby_Setting>("Setting", canvas);
        setting.lobbyFight = fight;
        Hide(setting);
        Shop(canvas);
        Deck(canvas);
        Social(canvas);
        Popups(canvas);

        MailBox_Manager mail = Make<MailBox_Manager>("MailBox", canvas);
        MailDataChanger mailRow = Make<MailDataChanger>("MailRow", mail.transform);
        mailRow.gameObject.AddComponent<Button>();
        Set(mail, "mailRowTemplate", mailRow);
        Nest(mail, "mailSubPopup", "mailSubTitleText", "mailSubContentText", "mailSubDateText", "mailSubCloseButton");
        Hide(mailRow, mail);
        // Buttons the editor wired to open the setting and mail panels, and to close the mail panel.
        Make<Button>("settingButton", lobby.transform).onClick.AddListener(() => setting.gameObject.SetActive(true));
        Make<Button>("mailButton", lobby.transform).onClick.AddListener(() => mail.gameObject.SetActive(true));
        Make<Button>("mailCloseButton", mail.transform).onClick.AddListener(() => mail.gameObject.SetActive(false));

        Make<StageSetting>("StageSetting", canvas);
        Make<In_App_Purchas>("In_App_Purchas");
        Make<In_App_Test>("In_App_Test");
        Make<AdsManager>("AdsManager");
        Make<FaceBookManager>("FaceBookManager");
        Make<RevengeTicketCounter>("RevengeTicketCounter");
        Make<MatchRequestCounter>("MatchRequestCounter");
    }

    // The story tab shows its map count in the lobby's map Text, so every RenewalText refreshes it.
    static void Story(Transform canvas, Text mapText)
    {
        UI_Lobby_Story story = Make<UI_Lobby_Story>("Story", canvas, s => Set(s, "mapCountText", mapText));
        Set(story, "storyScroll", Make<ScrollRectEx>("storyScroll", story.transform));
        Transform stages = Go(Get(story, "storyRect")).transform;
        Set(story, "storyStages", Enumerable.Range(0, 3).Select(i => Make<StoryStage>("StoryStage" + i, stages, s =>
        {
            Set(s, "needLevel", i + 1);
            Set(s, "needMap", i + 1);
            Set(s, "storyIndex", i);
        })).ToArray());
    }

    static void Shop(Transform canvas)
    {
        ShopSystem shop = Make<ShopSystem>("Shop", canvas);
        ShopCard card = Make<ShopCard>("ShopCard", shop.transform);
        ShopCoin coin = Make<ShopCoin>("ShopCoin", shop.transform);
        ShopPayItem pay = Make<ShopPayItem>("ShopPayItem", shop.transform);
        Set(shop, "shopCardTemplate", card);
        Set(shop, "shopCoinTemplate", coin);
        Set(shop, "payItemTemplate", pay);
        Hide(card, coin, pay);
    }

    // A deck-editor card: dragged, faded and laid out by CharacterSelectManager (tag "Card").
    static CharacterCard Card(string name, Transform parent)
    {
        CharacterCard card = Make<CharacterCard>(name, parent, c =>
        {
            Set(c, "dragHandler", c.gameObject.AddComponent<CardDragHandler>());
            Set(c, "grayMaterial", Resources.Load<Material>("UI/grayMaterial"));
            c.gameObject.AddComponent<CanvasGroup>();
            c.gameObject.AddComponent<LayoutElement>();
        });
        card.gameObject.tag = "Card";
        return card;
    }

    static void Deck(Transform canvas)
    {
        CharacterSelectManager deck = Make<CharacterSelectManager>("Deck", canvas);
        CharacterCard template = Card("Card", deck.transform);
        Hide(template);
        Set(deck, "cardTemplate", template);
        CharacterCardSlot[] slots = new CharacterCardSlot[3];
        CharacterCard[] cards = new CharacterCard[3];
        for (int i = 0; i < 3; i++)
        {
            slots[i] = Make<CharacterCardSlot>("Slot" + i, deck.transform);
            slots[i].gameObject.AddComponent<Button>();
            slots[i].gameObject.tag = "Slot";
            cards[i] = Card("DeckCard" + i, slots[i].transform);
        }
        Set(deck, "deckSlots", slots);
        Set(deck, "deckCards", cards);
        Set(deck, "characterModel", Make<SettingCharacterModel>("CharacterModel", deck.transform));
        Set(deck, "cardSelectedUI", Make<CardSelectedUI>("CardSelectedUI", deck.transform));
    }

    static void Social(Transform canvas)
    {
        Social_Manager social = Make<Social_Manager>("Social", canvas);
        FriendListDataChanger friendRow = Make<FriendListDataChanger>("FriendRow", social.transform, r =>
        {
            Set(r, "latelyResultBackgroundImageList", new List<Image> { null, null, null });
            Set(r, "latelyResultTextList", new List<Text> { null, null, null });
        });
        friendRow.gameObject.AddComponent<Button>();
        Nest(friendRow, "addOnPanel", "deleteFriendButton", "friendShipBattleButton");
        Nest(friendRow, "latelyResultPanel", "latelyResultBackgroundImageList");
        List<Image> resultImages = (List<Image>)Get(friendRow, "latelyResultBackgroundImageList");
        for (int i = 0; i < 3; i++)
            ((List<Text>)Get(friendRow, "latelyResultTextList"))[i].transform.SetParent(resultImages[i].transform, false);
        // Inspector sprites: the default picture, the medals of places 1-3 and the result backgrounds.
        social.facebookDefaultProfileSprite = Resources.Load<Sprite>("UI/facebookDefaultProfile");
        Set(social, "rankingSprites", Enumerable.Range(1, 3).Select(i => Resources.Load<Sprite>("UI/rankingMedal" + i)).ToArray());
        foreach (string result in new[] { "Win", "Lose", "Draw" })
            Set(social, "battle" + result + "Sprite", Resources.Load<Sprite>("UI/battle" + result));
        RankingDataChanger rankingRow = Make<RankingDataChanger>("RankingRow", social.transform);
        Set(social, "friendListRowTemplate", friendRow);
        Set(social, "rankingRowTemplate", rankingRow);
        Hide(friendRow, rankingRow);

        SocialPopup popup = Make<SocialPopup>("SocialPopup", canvas);
        Nest(popup, "popupPanel", "messageText", "userNameText", "magPointText", "yesButton", "noButton");
        Hide(Get(popup, "popupPanel"));
    }

    static void Popups(Transform canvas)
    {
        PopupManager manager = Make<PopupManager>("PopupManager", canvas);
        Transform root = manager.transform;

        PopupMenu menu = Make<PopupMenu>("PopupMenu", root);
        Nest(menu, "popupPanel", "popupText", "oneBtn", "twoBtn", "engoonHeadObj", "engoonHeadImage", "subImage", "subText");
        Nest(menu, "oneBtn", "oneBtnText");
        Nest(menu, "twoBtn", "twoBtnText");
        Hide(menu.PopupObject);

        CardBuyPopup cardBuy = Make<CardBuyPopup>("CardBuyPopup", root, p => Set(p, "hoverObjs", new Image[2]));
        // A purchase shows a free hover, which hides itself once its "BuyCard" state has played.
        foreach (Image hover in (Image[])Get(cardBuy, "hoverObjs"))
            Hide(States(hover.gameObject.AddComponent<Animator>(), ScriptableObject.CreateInstance<AnimBehaviour>(), ("BuyCard", 1f)));

        CoinBuyPopup coinBuy = Make<CoinBuyPopup>("CoinBuyPopup", root);
        Hide(Get(coinBuy, "coinPrefab"));

        DiceGetPopup dice = Make<DiceGetPopup>("DicePopup", root);
        // The editor wired a tap on the popup to close it.
        dice.gameObject.AddComponent<Button>().onClick.AddListener(() => dice.gameObject.SetActive(false));
        CharacterInfoPopup info = Make<CharacterInfoPopup>("CharacterInfoPopup", root);
        ReviewPopup review = Make<ReviewPopup>("ReviewPopup", root);
        Nest(review, "reviewPanel", "text", "yesButton", "noButton", "nextButton", "goReviewButton", "closeButton");
        Nest(review, "feedbackPanel", "feedbackInputField", "feedbackButton", "feedbackNextButton");
        Hide(review.nextButton, review.goReviewButton, review.closeButton, review.feedbackPanel);

        RewardPopup reward = Make<RewardPopup>("RewardPopup", root);
        Transform rewardPanel = Go(Get(reward, "rewardPopupObj")).transform;
        Set(reward, "cards", Enumerable.Range(0, 3).Select(i => Make<ChestCardDataChanger>("RewardCard" + i, rewardPanel)).ToArray());
        Nest(reward, "rewardPopupObj", "itemImage");
        Nest(reward, "itemImage", "itemText");
        Hide(rewardPanel);

        // The popup slides down on enable and hides itself once its "PopupUp" state has played.
        MessagePopup message = Make<MessagePopup>("MessagePopup", root, p =>
            Set(p, "showAnim", States(p.gameObject.AddComponent<Animator>(), ScriptableObject.CreateInstance<AnimBehaviour>(), ("PopupDown", 0f), ("PopupUp", 0.3f))));

        Set(manager, "popupMenuObj", menu);
        Set(manager, "cardBuyObj", cardBuy);
        Set(manager, "coinBuyObj", coinBuy);
        Set(manager, "diceObj", dice.gameObject);
        Set(manager, "cardInfoObj", info);
        Set(manager, "reviewObj", review.gameObject);
        Set(manager, "rewardObj", reward);
        Set(manager, "messageObj", message);
        Hide(cardBuy, coinBuy, dice, info, review, message);

        CouponPopup coupon = Make<CouponPopup>("CouponPopup", canvas);
        Nest(coupon, "couponPopupObj", "couponInput", "okButton", "closeButton");
        Hide(Get(coupon, "couponPopupObj"));

        ToastPopup toast = Make<ToastPopup>("ToastPopup", canvas);
        Nest(toast, "toastObject", "toastText", "toastAnimator");
        States((Animator)Get(toast, "toastAnimator"), ScriptableObject.CreateInstance<ToastAnimBehaviour>(), ("Toast", 2f));
        Hide(Get(toast, "toastObject"));

        Text varying = (Text)Get(Make<VaryingNumberText_Manager>("VaryingNumberText", canvas), "varyingNumberText");
        States(varying.gameObject.AddComponent<Animator>(), ScriptableObject.CreateInstance<VaryingNumber>(), ("Varying", 1f));
        Hide(varying);
    }

    // A note field: a moving line heap (Rigidbody2D) with four lanes, and the EndLine trigger below it.
    // Rows are placed createNoteRow at a time once the heap has moved that far past its start height,
    // so it starts high enough (14 for 10 rows of 1.8) that new rows appear above the screen (top 9.6).
    static void NoteField(Note_Manager notes, GameObject[] noteObjects)
    {
        notes.noteObjects = noteObjects;
        notes.createNoteRow = 10;
        notes.noteEffectAudioClips = new AudioClip[10];
        Sounds(notes);
        notes.lineHeapTransform.gameObject.AddComponent<Rigidbody2D>();
        notes.lineHeapTransform.localPosition = new Vector3(0f, 14f, 0f);
        for (int i = 0; i < 4; i++)
            Node("Line" + i, notes.lineHeapTransform).localPosition = new Vector3(-4.05f + 2.7f * i, 0f, 0f);
        BoxCollider2D endLine = Make<BoxCollider2D>("EndLine", notes.transform);
        endLine.isTrigger = true;
        endLine.size = new Vector2(10.8f, 0.5f);
        endLine.gameObject.tag = "EndLine";
        // Below the shield the Shield skill sets at y -10.5, so notes reach it before they end.
        endLine.transform.localPosition = new Vector3(0f, -12f, 0f);
    }

    static void Game()
    {
        Sound();
        GameObject[] noteObjects = new[] { "Note_One", "Note_Left", "Note_Right", "Note_Long", "Note_Twin" }
            .Select(n => Resources.Load<GameObject>("Note/" + n)).ToArray();

        GameScenes_UI_Manager ui = Make<GameScenes_UI_Manager>("Main Camera", null, m => m.opponentSkillImages = new Image[3]);
        GameObject main = ui.gameObject;
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<Effect_Manager>();
        main.AddComponent<TouchEventManager>();
        Note_Manager player = Add<Note_Manager>(main);
        NoteField(player, noteObjects);
        ui.note_Manager_Player = player;

        // Skills place their objects under the field's parent, so the enemy field is moved through its view.
        Note_Manager enemy = Make<Note_Manager>("EnemyField", Node("EnemyView"));
        enemy.isPlayerView = false;
        enemy.transform.parent.position = new Vector3(20f, 0f, 0f);
        NoteField(enemy, noteObjects);
        ui.note_Manager_Enemy = enemy;

        ui.count.AddComponent<Text>();
        States(ui.count.AddComponent<Animator>(), null, ("Count", 1f));
        States(ui.opponentPopup, null, ("OpponentInfo", 0f));
        Nest(ui, "opponentPopup", "stageText", "stageNameText", "opponentNameText", "opponentMagPointText", "opponentSkillImages");
        Hide(ui.opponentSkillImages);
        Nest(ui, "disconnectionOpponentPopup", "disconnectionOpponentPopupButton");

        ui.emoticon = Make<Emoticon>("Emoticon", main.transform, e =>
        {
            e.emoticonButtons = new Button[4];
            e.emoticonImages = new Sprite[8]; // two frames per emoticon
            e.emoticonAudios = new AudioClip[4];
        });

        // The level panels: the lose popups give way to the level-down art (no cards), the others to the level-up art and cards.
        Level_Up levelUp = Make<Level_Up>("Level_Up", main.transform);
        levelUp.isLelveUp = true;
        Level_Up levelDown = Make<Level_Up>("Level_Down", main.transform);
        Hide(levelUp.cardImage, levelUp, levelDown.cardImage, levelDown);
        foreach (string name in new[] { "winPopup", "losePopup", "drawPopup", "storyWinPopup", "nonWinPopup", "nonLosePopup", "nonDrawPopup", "RevengWinPopup", "RevengLosePopup", "disconnectionPopup" })
        {
            GameObject popup = (GameObject)Get(ui, name);
            Result_Popup result = Add<Result_Popup>(popup);
            result.key = string.Empty;
            result.panel_Level_Up = (name.Contains("lose", StringComparison.OrdinalIgnoreCase) ? levelDown : levelUp).gameObject;
            if (name.StartsWith("Reveng"))
                result.revengePopup = Make<Revenge_popup>("Revenge_popup", popup.transform);
            // Next stays on screen when the popup gives way to the level panel, for the press that goes on to the lobby.
            result.nextButton.transform.SetParent(main.transform, false);
            // The perfect mark (its art here a text) and the map-piece count show only with a map piece.
            result.perfectObject.AddComponent<Text>().text = "perfect";
            Hide(result.nextButton, result.perfectObject, result.mapPieceObejct, result.mapPieceCntText, popup);
        }
        Hide(ui.resultBackground, ui.centerBlock, ui.warning, ui.disconnectionOpponentPopup);

        ui.buttonObjects = Enumerable.Range(0, 3).Select(i =>
        {
            Skill_Button skill = Make<Skill_Button>("SkillButton" + i, main.transform);
            skill.gameObject.AddComponent<Image>();
            skill.gameObject.AddComponent<Button>();
            // Side by side at the foot of the screen, each with its cover drawn over it (a later sibling), which
            // takes the press while it is shown.
            skill.transform.localPosition = new Vector3(-300f + 300f * i, -800f, 0f);
            skill.skillCooldownTimeImage.transform.SetParent(main.transform, false);
            skill.skillCooldownTimeImage.transform.localPosition = skill.transform.localPosition;
            return skill.gameObject;
        }).ToArray();

        SkillEffect_Manager skillEffects = Make<SkillEffect_Manager>("SkillEffect_Manager");
        skillEffects.GameManager = ui;
        // A slot's effects stand where the game puts that slot's character (CreatePlayerCharacter/CreateEnemyCharacter).
        skillEffects.player = Enumerable.Range(0, 3).Select(i => new Vector3(-3.7f + i, 0f, 0f)).ToArray();
        skillEffects.enemy = Enumerable.Range(0, 3).Select(i => new Vector3(3.7f - i, 0f, 0f)).ToArray();
    }
}

// Points the production addresses (web, matching, battle) at a server, as the settings of a build would.
public static class Settings
{
    public static void PointAt(string ip, int webPort, int matchingPort, int battlePort)
    {
        MatchingManager.MATCHING_SERVER_IP = ip;
        MatchingManager.MATCHING_SERVER_PORT = matchingPort;
        MatchingManager.BATTLE_SERVER_IP = ip;
        MatchingManager.BATTLE_SERVER_PORT = battlePort;
        WebManager.Instance.webIP = ip;
        WebManager.Instance.webPort = webPort.ToString();
        WebManager.Instance.webServerURL = "http://" + ip + ":" + webPort;
    }
}
