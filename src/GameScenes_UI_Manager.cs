/*
 * Runs the battle scene: at Start it registers On_message for network replies, sends the stage
 * request, builds the player's characters and skill buttons, and loads the background. Incoming
 * messages are routed by protocol id. Opponent data loads both note maps, builds the enemy side
 * and answers the server. A start message runs the countdown that sets playerGameState to PALY and
 * starts both note managers, and an end message opens the result popup for the battle type. While
 * PALY, a lost connection or five seconds without a message ends the game. ClearNoteManager pairs
 * the notes each side clears and lowers HP when an ENDLINE note is paired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using LitJson;

public class GameScenes_UI_Manager : MonoBehaviour
{
    #region Variable

    public Text debugText;
    /// <summary>
    /// Activated as soon as a GAME_END message arrives, before the result is known or any delayed
    /// popup appears.
    /// </summary>
    public GameObject resultBackground;
    /// <summary>
    /// Win, lose and draw popups are chosen from the result and GameData.battleType; each is
    /// activated and then filled with SetResultPopup(endData).
    /// </summary>
    public GameObject winPopup;
    public GameObject losePopup;
    public GameObject drawPopup;
    /// <summary>
    /// Used only for a story (S) win, whether it shows at once or after WaitWinner.
    /// </summary>
    public GameObject storyWinPopup;
    /// <summary>
    /// Win popup for friend (F) battles.
    /// </summary>
    public GameObject nonWinPopup;

    /// <summary>
    /// Shared lose popup for story (S) and friend (F) battles.
    /// </summary>
    public GameObject nonLosePopup;
    /// <summary>
    /// Shared draw popup for S, R and F battles; only rank (N) battles use drawPopup.
    /// </summary>
    public GameObject nonDrawPopup;

    public GameObject RevengWinPopup;
    public GameObject RevengLosePopup;

	/// <summary>
	/// Shown by Update when the connection state reads DISCONNECTION during play, or by ServerCheck
	/// after five silent seconds; SetResultPopup is called without result data.
	/// </summary>
	public GameObject disconnectionPopup;

	public Note_Manager note_Manager_Player;
	public Note_Manager note_Manager_Enemy;

	/// <summary>
	/// Activated on every result and disconnection path, just before the popup it belongs to.
	/// </summary>
	public GameObject centerBlock;
	public GameObject countBackground;
	public GameObject count;

	/// <summary>
	/// Starts at READ and becomes PALY only at the end of the GameStart countdown. It turns END on
	/// disconnection, on player HP reaching 0, on a GAME_END message or on an application pause.
	/// Once it is END, ClearNoteManager and NetNoteSkillButton ignore all input.
	/// </summary>
	GAME_STATE playerGameState = GAME_STATE.READ;
    /// <summary>
    /// Starts at PALY and changes only in SetEnemyHP, where it becomes END when the enemy bar
    /// reaches 0 or less.
    /// </summary>
    GAME_STATE enemyGameState = GAME_STATE.PALY;

	public AudioClip backgroundSound;
	public AudioClip victorySound;
	public AudioClip drawSound;
	public AudioClip loseSound;
	public AudioClip countSound;
	public AudioClip startSound;

    //stage별 배경화면
    public SpriteRenderer backImage;

	/// <summary>
	/// Cached in Start; GameStart writes the countdown into it at font size 300 and WaitWinner
	/// writes the win reason at size 120.
	/// </summary>
	Text countText;
	Animator countTextAni;
	/// <summary>
	/// Holds the countdown coroutine created for a START message so WaitWinner can stop it.
	/// </summary>
	IEnumerator gameStart;

	/// <summary>
	/// Activated once the player's HP is 50 or less; nothing in this class hides it again.
	/// </summary>
	public GameObject warning;

    public Emoticon emoticon;

    public Animator opponentPopup;
    public Text stageText;
    public Text stageNameText;
    public Text opponentNameText;
    public Text opponentMagPointText;
    public Image[] opponentSkillImages;

    /// <summary>
    /// Set to true only when a USER_DATA message arrives; OpponentDataCheck reads it once, five
    /// seconds after Start.
    /// </summary>
    bool isGetOpponentData;
    public GameObject disconnectionOpponentPopup;
    public Button disconnectionOpponentPopupButton;
	#endregion

	#region matchGameScene UI
	[System.Serializable]
	public class UserInfo_UI
	{
        
        public Text text_MagnetPoint;
		public Text text_UserName;
		public Slider slider_hp;
		public Text text_hp;
        
		/// <summary>
		/// Setting maxValue before value lets the bar start full at any hp, for example 300 of 300.
		/// </summary>
		public void Set(string _magnetPoint, string _userName, int _hp) {
			text_MagnetPoint.text = _magnetPoint;
			text_UserName.text = _userName;
			slider_hp.maxValue = _hp;
			slider_hp.value = _hp;
			text_hp.text = _hp.ToString ();
		}

        public void Set(UserInfo _userInfo, int _hp)
        {
            // A negative magnet point leaves the label blank rather than showing a negative
            // number.
            if (_userInfo.MagnetPoint < 0)
            {
                text_MagnetPoint.text = string.Empty;
            }
            else
            {
                text_MagnetPoint.text = _userInfo.MagnetPoint.ToString();

            }
            text_UserName.text = _userInfo.UserName;
            slider_hp.maxValue = _hp;
            slider_hp.value = _hp;
            text_hp.text = _hp.ToString();
        }
    }

    public UserInfo_UI userInfo_UI_Player;
	public UserInfo_UI userInfo_UI_Enemy;

	public Text text_noteCnt;

	public Image image_rowCntCircle;

	public GameObject[] buttonObjects;
    /// <summary>
    /// One Skill_Button per character slot, filled from buttonObjects in SetSkillButton; index i
    /// always refers to slot i.
    /// </summary>
    Skill_Button[] skill_button = new Skill_Button[3];
    
    /// <summary>
    /// The owned UserCharacter for each slot, matched by CharacterName against the slot's
    /// CharacterID; each skill use decrements its CardCount.
    /// </summary>
    public UserCharacter[] charaterCnt = new UserCharacter[3];

    /// <summary>
    /// A cleared note's board position and state, kept until the other side clears the same
    /// position.
    /// </summary>
    public class ClearNote
    {
        public Vector2 lineAndRow;
        public NOTE_STATE noteState;

        public ClearNote(Vector2 lineAndRow, NOTE_STATE noteState)
        {
            this.lineAndRow = lineAndRow;
            this.noteState = noteState;
        }
    }

    /// <summary>
    /// Notes one side has cleared that the other side has not yet matched; ClearNoteManager removes
    /// entries as matches arrive.
    /// </summary>
    public List<ClearNote> playerClearNoteList = new List<ClearNote>();
    public List<ClearNote> enemyClearNoteList = new List<ClearNote>();

    /// <summary>
    /// Indexed by slot like the character data; a slot stays null when that character is empty.
    /// </summary>
    [HideInInspector] public Animator[] characterAnimator_Player = new Animator[3];
    [HideInInspector] public Animator[] characterAnimator_Enemy = new Animator[3];

    //Transform Set
    public Transform playerCharacterSet;
    public Transform enemyCharacterSet;

    /// <summary>
    /// The currently running five-second watchdog; CheckLifeMessage replaces it on each message
    /// received during play.
    /// </summary>
    IEnumerator serverCheck;


    #endregion

    #region MonoBehaviour
    /// <summary>
    /// The steps run in a fixed order: the handler is registered, the stage is requested, and only
    /// then is the local side built. Both HP bars start at 300.
    /// </summary>
    void Start()
	{
        stageText.text = Local_UGUI_Text.language_ui_text["stage"];

        // Registered before the first Send so any reply to it goes to On_message.
        GameData.battleNetworkManager.Set_On_receiveMesage (new On_receiveMesage (On_message));
		//스테이지 생성 하는 부분
		StringBuilder stageNum = new StringBuilder("{\"stage_level\":").Append(NoteDownLoad.stage_level).Append(", \"map_id\":")
            .Append(NoteDownLoad.map_id).Append(" }");
		// The payload reads, for example, {"stage_level":2, "map_id":5 } for stage level 2 and map
		// 5.
		GameData.battleNetworkManager.Send (1,stageNum.ToString());



		userInfo_UI_Player.Set (GameData.UserInfo_Player, 300);

        CreatePlayerCharacter();
        SetSkillButton ();
		
		count.SetActive(true);
		countText = count.GetComponent<Text> ();

		BackGroundInit ();

        // Used when the opponent's data never arrived. Both paths clear the stage values, stop the
        // timeout and disconnect. Story battles move on to the story scene in AfterBattle mode and
        // stop the background audio; every other battle type returns to the lobby.
        disconnectionOpponentPopupButton.onClick.AddListener(() =>
        {
            //스토리모드의 경우 AfterBattle -> 보상주고, -> 스토리씬
            if (GameData.battleType == BATTLE_TYPE.S)
            {
                NoteDownLoad.stage_level = 0;
                NoteDownLoad.map_id = 0;
                GameData.battleNetworkManager.StopTimeOut();
                GameData.battleNetworkManager.Disconnect();
                UserData.storyType = StoryType.AfterBattle;
                GameSceneManager.Instance.ChangeScene("03_StoryScene");
                SoundManager.Instance.BackGroundAudioStop();
            }
            else //그 외의 경우 NoteDownLoad.level 리셋 -> 로비
            {
                NoteDownLoad.stage_level = 0;
                NoteDownLoad.map_id = 0;
                GameData.battleNetworkManager.StopTimeOut();
                GameData.battleNetworkManager.Disconnect();
                GameSceneManager.Instance.ChangeScene("01_Lobby");
            }
        });

        StartCoroutine(OpponentDataCheck());
    }

    /// <summary>
    /// Checks once and never hides the popup, so USER_DATA arriving after the five seconds still
    /// leaves it open.
    /// </summary>
    IEnumerator OpponentDataCheck()
    {
        yield return new WaitForSeconds(5f);
        if (!isGetOpponentData)
        {
            disconnectionOpponentPopup.SetActive(true);
        }
    }

	void Update()
	{
		// Polling happens only during play, so no disconnection popup can appear during the
		// countdown or after the game has ended.
		if (playerGameState == GAME_STATE.PALY)
		{
			if(GameData.battleNetworkManager.ConnectionCheck() == TcpClientManager.NetworkState.DISCONNECTION)
			{
                Debug.Log("disconnectionPopup "+ playerGameState);
                // The state is set to END first, so the next frame and ServerCheck do not show the
                // popup a second time.
                playerGameState = GAME_STATE.END;
                centerBlock.SetActive(true);
                SoundManager.Instance.EffectSound(loseSound);
				disconnectionPopup.SetActive(true);
				disconnectionPopup.GetComponent<Result_Popup>().SetResultPopup();
			}
		}
	}


    /// <summary>
    /// 임시
    /// </summary>
	void BackGroundInit()
    {
        // Story battles map the story index to a background number: 0 to 2 give 1, 3 to 5 give 6,
        // and 8 gives 7. Any other index, such as 6, keeps the default of 1. Other battle types
        // use the player's level, so level 4 loads "BackGround/Game/stage4". A missing resource
        // makes Resources.Load return null and the sprite is cleared.
        int level = 1;
        if (GameData.battleType == BATTLE_TYPE.S)
        {
            switch (UserData.storyIndex)
            {
                case 0:
                case 1:
                case 2:
                    level = 1;
                    break;
                case 3:
                case 4:
                case 5:
                    level = 6;
                    break;
                case 8:
                    level = 7;
                    break;
            }
        }
        else
        {
            level = UserData.userInfo.UserLevel;
        }

        //2_1
        StringBuilder stageName = new StringBuilder("stage").Append(level.ToString());
        StringBuilder backgroundPath = new StringBuilder("BackGround/Game/").Append(stageName.ToString());
        backImage.sprite = Resources.Load<Sprite>(backgroundPath.ToString());
    }

    /// <summary>
    /// 게임 시작 
    /// </summary>
    /// <returns></returns>
    IEnumerator GameStart()
	{
        // The countdown steps through 3, 2 and 1, then shows the localized start text. Each step
        // restarts the Count animation at time 0 and waits one second, so the whole countdown
        // takes four seconds.
        countTextAni = count.GetComponent<Animator> ();
		countText.fontSize = 300;
		countBackground.SetActive (false);
		for (int i = 3; i >= 0; i--)
		{
			// The count sound plays once for each number and once for the start text.
			if(i == 0)
			{
				SoundManager.Instance.EffectSound(countSound);
                countText.text = Local_UGUI_Text.language_ui_text["game_start"];
                emoticon.gameObject.SetActive(false);
                // A zero-length cross-fade jumps straight to the OpponentInfo state at the start
                // step; the popup object itself is turned off after the loop.
                opponentPopup.CrossFade("OpponentInfo", 0f);
            }
            else
            {
				countText.text = i.ToString();
				SoundManager.Instance.EffectSound(countSound);
			}
			countTextAni.Play ("Count",0,0f);

			yield return new WaitForSeconds(1f);
		}      

        opponentPopup.gameObject.SetActive(false);   
        emoticon.gameObject.SetActive(false);
        // Skill buttons become usable only here, after the countdown has finished.
        ReadySkillButton ();

        count.SetActive(false);

		SoundManager.Instance.Background(backgroundSound);

		// Set only after the countdown, so the connection polling in Update and the message
		// watchdog begin when play actually starts.
		playerGameState = GAME_STATE.PALY;

		// Both boards start in the same frame.
		note_Manager_Player.StartGame ();
		note_Manager_Enemy.StartGame ();
    }

    /// <summary>
    /// Stopping the previous watchdog before starting a new one means the disconnection popup
    /// appears only after five full seconds with no message.
    /// </summary>
    void CheckLifeMessage()
    {
        if(serverCheck != null)
        {
            StopCoroutine(serverCheck);
        }

        serverCheck = ServerCheck();
        StartCoroutine(serverCheck);
    }

    //5초간 Message가 없으면 연결 끊김 팝업 표시
    IEnumerator ServerCheck()
    {
        yield return new WaitForSeconds(5f);

        // A game that ended in the meantime, by result, HP or pause, skips the popup.
        if (playerGameState == GAME_STATE.PALY)
        {
            playerGameState = GAME_STATE.END;
            centerBlock.SetActive(true);
            SoundManager.Instance.EffectSound(loseSound);
            disconnectionPopup.SetActive(true);
            disconnectionPopup.GetComponent<Result_Popup>().SetResultPopup();
        }
    }
    #endregion

    #region Message

    /// <summary>
    /// 1)Someone Data가 들어옴(USER_DATA)
    /// 2)Start 정보 들어옴
    /// 3)Note 정보 들어옴
    /// 4)Someone Skill이 들어옴
    /// 5)현재 게임 End 정보 들어옴
    /// 6)Someone 이모티콘 정보가 들어옴
    /// </summary>
    /// <param name="msg"></param>
    
	public void On_message(string msg)
	{        
		// The message is parsed first; during play each message then restarts the watchdog before
		// it is dispatched.
		JsonData netData = JsonMapper.ToObject (msg);
		if (playerGameState == GAME_STATE.PALY)
		{
			CheckLifeMessage();
		}

        // The id is read through ToString, so a number and a numeric string both convert. Any
        // non-numeric value throws.
        switch ((PROTOCOL)System.Convert.ToInt32(netData["protocol_id"].ToString ()))
		{
		// Both boards load the same stage_level and map_id sent by the server.
		case PROTOCOL.USER_DATA:
            isGetOpponentData = true;
			UnityEngine.Debug.Log ("Start Data " + netData);
			//노트 생성
			note_Manager_Enemy.LoadMap(netData["stage_level"].ToString(), netData["map_id"].ToString());
			//노트 생성
			note_Manager_Player.LoadMap(netData["stage_level"].ToString(), netData["map_id"].ToString());
            StringBuilder stageName = new StringBuilder("stage").Append(netData["stage_level"].ToString());
            // The stage label is the localized text of the key "stage" plus the level, followed by
            // the map id; for level 2 and map 5 the key is "stage2" and "5" is appended.
            StringBuilder sb = new StringBuilder(Local_UGUI_Text.language_ui_text[stageName.ToString()]).Append(netData["map_id"].ToString());
            stageNameText.text = sb.ToString();
            // The opponent's details arrive as a nested JSON string under "message".
            StartCoroutine(SetEnemyData(netData["message"].ToString()));
			break;
		case PROTOCOL.START:
            // Stored so that a win reason shown by WaitWinner can stop the countdown.
            gameStart = GameStart();
			StartCoroutine (gameStart);
			break;
		case PROTOCOL.NOTE_DATA:
                // Notes are routed by sender: the player's own id goes to the player board, and
                // any other id goes to the enemy board.
                if (netData["user_id"].ToString().Equals(GameData.UserInfo_Player.UserID))
                {
                    note_Manager_Player.GetNoteDataFromServer(JsonUtility.FromJson<NetNoteData>(netData["message"].ToString()));
                }
                else
                {
                    note_Manager_Enemy.GetNoteDataFromServer(JsonUtility.FromJson<NetNoteData>(netData["message"].ToString()));
                }
			break;

		case PROTOCOL.NOTE_SKILL:
            NetNoteSkillButton(JsonUtility.FromJson<NetSkillData>(netData["message"].ToString()),netData["user_id"].ToString());
			break;

		case PROTOCOL.GAME_END:
            // The state is set to END before the popups, so any later note or skill messages are
            // ignored.
            playerGameState = GAME_STATE.END;
            emoticon.gameObject.SetActive(true);
            emoticon.Setting();
            resultBackground.SetActive(true);
			NetEndData endData = JsonUtility.FromJson<NetEndData>(netData["message"].ToString());
			// The stored opponent id and name are kept only for a LOSE in a battle type other than
			// S or F; every other outcome clears them.
			if(endData.game_result != NetEndData.GAME_RESULT.LOSE || GameData.battleType == BATTLE_TYPE.S || GameData.battleType == BATTLE_TYPE.F)
			{
				GameData.opponentData.user_id = string.Empty;
				GameData.opponentData.user_name = string.Empty;
			}
			switch (endData.game_result)
            {
			//이기는 게 정상
            case NetEndData.GAME_RESULT.WIN:
				//이겼는데 상대 체력이 0인 경우 상대 게임이 종료된 것을 체크못한 경우
				if(userInfo_UI_Player.slider_hp.value > 0 && userInfo_UI_Enemy.slider_hp.value == 0)
				{
					StartCoroutine(WaitWinner(endData,Local_UGUI_Text.language_ui_text["opponent_beaten"]));
				}
				else
				{
					centerBlock.SetActive (true);
					SoundManager.Instance.EffectSound(victorySound);

					// N opens winPopup, S opens storyWinPopup, R opens RevengWinPopup and F opens
					// nonWinPopup; any other battle type opens no popup.
					switch(GameData.battleType)
					{
					case BATTLE_TYPE.N: //랭크
						winPopup.SetActive (true);
						winPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
						break;
					case BATTLE_TYPE.S: //스토리
						storyWinPopup.SetActive (true);
						storyWinPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
					break;
					case BATTLE_TYPE.R: // 복수전
						RevengWinPopup.SetActive (true);
						RevengWinPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
					break;
					case BATTLE_TYPE.F: //친구전 
						nonWinPopup.SetActive (true);
						nonWinPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
					break;
					}
				}
				break;
			//강퇴로 승리함
			case NetEndData.GAME_RESULT.EXIT_WIN:
				// Exit and network wins follow the same delayed path and differ only in the reason
				// text shown.
				StartCoroutine(WaitWinner(endData,Local_UGUI_Text.language_ui_text["opponent_go_out"]));
				break;
			//연결이 끊겨서 승리함
			case NetEndData.GAME_RESULT.NETWORK_WIN:
				StartCoroutine(WaitWinner(endData,Local_UGUI_Text.language_ui_text["opponent_disconnection"]));
				break;
			case NetEndData.GAME_RESULT.LOSE:
				centerBlock.SetActive (true);
                SoundManager.Instance.EffectSound(loseSound);
				switch(GameData.battleType)
                {
                    case BATTLE_TYPE.N:
                        losePopup.SetActive(true);
                        losePopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.S:
                        nonLosePopup.SetActive(true);
						nonLosePopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.R: // 복수전
                        RevengLosePopup.SetActive(true);
						RevengLosePopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.F: //친구전
                        nonLosePopup.SetActive(true);
						nonLosePopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                }
                break;
            case NetEndData.GAME_RESULT.DRAW:
				centerBlock.SetActive (true);
                SoundManager.Instance.EffectSound(drawSound);
                switch (GameData.battleType)
                {
                    case BATTLE_TYPE.N:
                        drawPopup.SetActive(true);
						drawPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.S:
                        nonDrawPopup.SetActive(true);
						nonDrawPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.R:
                        nonDrawPopup.SetActive(true);
						nonDrawPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                    case BATTLE_TYPE.F:
                        nonDrawPopup.SetActive(true);
						nonDrawPopup.GetComponent<Result_Popup> ().SetResultPopup (endData);
                        break;
                }
                break;
            }
            break;

        case PROTOCOL.EMOTICON:
            // The message holds a number that is passed to the emoticon as an index.
            emoticon.ChangeEnemyEmoticon(System.Convert.ToInt32(netData["message"].ToString()));
            break;
        }
    }

	///승리 사유 표시, 3초 대기후 승리팝업창 호출
	IEnumerator WaitWinner(NetEndData result, string waitText)
	{
        // The countdown is stopped so that a result arriving mid-countdown cannot start play
        // afterwards. gameStart is set only by a START message, so there is none to stop before one.
        if (gameStart != null) StopCoroutine(gameStart);

        // The count label is reused with its background and a smaller font to show the reason for
        // three seconds. The popup is then chosen exactly as for an immediate WIN.
        count.SetActive(true);
		countBackground.SetActive(true);
        countText.text = waitText;
		countText.fontSize = 120;
		yield return new WaitForSeconds (3f);

		centerBlock.SetActive (true);
		SoundManager.Instance.EffectSound(victorySound);
		
		switch(GameData.battleType)
		{
		case BATTLE_TYPE.N: //랭크
			winPopup.SetActive (true);
			winPopup.GetComponent<Result_Popup> ().SetResultPopup (result);
			break;
		case BATTLE_TYPE.S: //스토리
			storyWinPopup.SetActive (true);
			storyWinPopup.GetComponent<Result_Popup> ().SetResultPopup (result);
			break;
		case BATTLE_TYPE.R: // 복수전
			RevengWinPopup.SetActive (true);
			RevengWinPopup.GetComponent<Result_Popup> ().SetResultPopup (result);
			break;
		case BATTLE_TYPE.F: //친구전 
			nonWinPopup.SetActive (true);
			nonWinPopup.GetComponent<Result_Popup> ().SetResultPopup (result);
			break;
		}
	}

	/// <summary>
	/// Characters, username, score
	/// 상대 정보를 받아서 생성후 동기화세팅
	/// start  + 0세팅
	/// </summary>
	/// <param name="data"></param>
	IEnumerator SetEnemyData(string data)
	{        
        // Fills the opponent's name, id, point and character slots from the opponent's JSON,
        // builds the enemy characters and skills, and only after all of this sends its reply.
        JsonData userdata = JsonMapper.ToObject(data);

        // Story battles fill the name later, after it has been looked up through
        // CharacterScriptData.
        if (GameData.battleType != BATTLE_TYPE.S)
        {
            opponentNameText.text = userdata["user_name"].ToString();
        }

		// An empty opponent_id clears the stored opponent data instead of keeping an earlier
		// value.
		if (!string.IsNullOrEmpty(userdata ["opponent_id"].ToString())) 
		{
			GameData.opponentData.user_id = userdata ["opponent_id"].ToString ();
			GameData.opponentData.user_name = userdata ["user_name"].ToString ();
		} 
		else 
		{
			GameData.opponentData.user_id = string.Empty;
			GameData.opponentData.user_name = string.Empty;
		}

        // int.Parse throws when "point" is not a whole number, and the method then stops before
        // any characters are built.
        GameData.UserInfo_Enemy = new UserInfo(int.Parse(userdata["point"].ToString()), 
        userdata["user_name"].ToString());//userdata rank point
        


		// Slot i reads the key "card1", "card2" or "card3" and scans the whole character list. A
		// match fills the slot and shows its skill image. With no match the slot keeps its earlier
		// value and image.
		for(int i = 0; i < 3; i++)
		{
            for(int j = 0; j < CharacterInfoData.characterInfoDataList.Count;j++)
            {
                if (CharacterInfoData.characterInfoDataList[j].CharacterID 
                    == userdata["card" + (1 + i)].ToString())//userdata card
                {
                    GameData.characterInfoData_Enemy[i] = CharacterInfoData.characterInfoDataList[j];

                    StringBuilder sb = new StringBuilder("Skill/Image/").Append(GameData.characterInfoData_Enemy[i].SkillName);
                    opponentSkillImages[i].sprite = Resources.Load<Sprite>(sb.ToString());
                    opponentSkillImages[i].gameObject.SetActive(true);
                }
            }            
		}
		CreateEnemyCharacter();

        if (GameData.battleType == BATTLE_TYPE.S)
        {
            // In story battles user_name is a key into characterScriptDictionary, and the script's
            // name replaces it for display.
            GameData.UserInfo_Enemy.UserName = CharacterScriptData.characterScriptDictionary[GameData.UserInfo_Enemy.UserName].name;
            opponentNameText.text = GameData.UserInfo_Enemy.UserName;
        }
        

        userInfo_UI_Enemy.Set(GameData.UserInfo_Enemy, 300);//userdata rank point

        // A negative point shows as "0" in the opponent popup, while the HP bar's magnet label
        // stays blank for the same value.
        if (GameData.UserInfo_Enemy.MagnetPoint < 0)
        {
            opponentMagPointText.text = "0";
        }
        else
        {
            opponentMagPointText.text = GameData.UserInfo_Enemy.MagnetPoint.ToString();
        }
        

        // Waits for every skill to be set up before sending, so the reply goes out only once the
        // enemy side is complete.
        yield return StartCoroutine (SkillObjectSet ());
        GameData.battleNetworkManager.Send(2, string.Empty);
	}

    /// <summary>
    /// playerCharacters generate
    /// </summary>
    private void CreatePlayerCharacter()
    {
        //캐릭터 생성
        StringBuilder characterIDStr = new StringBuilder("Character/");

        // Slot i is placed at x = -3.7 + i, which gives -3.7, -2.7 and -1.7, facing 90 degrees;
        // the prefab is loaded from "Character/" plus the CharacterID.
        Vector3 localPosition = new Vector3(-3.7f, 0, 0);

        for (int i = 0; i < 3; i++)
        {
            if (GameData.characterInfoData_Player[i] != null)
            {
                //캐릭터  
                characterIDStr.Append(GameData.characterInfoData_Player[i].CharacterID);
                //()캐릭터 
                Transform character = Instantiate(Resources.Load<Transform>(characterIDStr.ToString()));
                character.gameObject.SetActive(true);

                //캐릭터 부모를 셋팅후
                character.SetParent(playerCharacterSet);
                //()로컬 포지션
                Vector3 newLocalPosition = localPosition;
                newLocalPosition.x += i;
                character.name = "player" + i;
                character.localPosition = newLocalPosition;
                character.localEulerAngles = new Vector3(0, 90, 0);

                characterAnimator_Player[i] = character.GetComponent<Animator>();
                characterAnimator_Player[i].CrossFade("idle", 0f);

               //(재사용을 위해) 사용된 characterIDStr 초기화
                characterIDStr.Replace(GameData.characterInfoData_Player[i].CharacterID, string.Empty);
            }
        }
    }
    /// <summary>
    /// EnemyCharacters generate
    /// </summary>
    private void CreateEnemyCharacter()
    {
        //캐릭터 생성
        StringBuilder characterIDStr = new StringBuilder("Character/");

        // Slot i is placed at x = |3.7 - i|, which gives 3.7, 2.7 and 1.7. The negative x scale
        // and the 270-degree turn mirror the player's side, so slot 0 stands outermost on both
        // sides.
        Vector3 localPosition = new Vector3(3.7f, 0, 0);

        for (int i = 0; i < 3; i++)
        {
            if (GameData.characterInfoData_Enemy[i] != null)
            {
                //캐릭터 
                characterIDStr.Append(GameData.characterInfoData_Enemy[i].CharacterID);
                //캐릭터 
                Transform character = Instantiate(Resources.Load<Transform>(characterIDStr.ToString()));
                character.gameObject.SetActive(true);                
                //캐릭터 부모를 셋팅후
                character.SetParent(enemyCharacterSet);
                //로컬 포지션
                Vector3 newLocalPosition = localPosition;
                newLocalPosition.x = Mathf.Abs(newLocalPosition.x - i);
                character.name = "enemy" + i;
                character.localPosition = newLocalPosition;
                character.localEulerAngles = new Vector3(0, 270, 0);                
                character.localScale = new Vector3(-1, 1, 1);

                characterAnimator_Enemy[i] = character.GetComponent<Animator>();
                characterAnimator_Enemy[i].CrossFade("idle", 0f);

                //(재사용을 위해) 사용된 characterIDStr 초기화
                characterIDStr.Replace(GameData.characterInfoData_Enemy[i].CharacterID, string.Empty);
                
            }
        }
    }

    /// <summary>
    /// update Note Count & network
    /// 정상적인 경우도 패킷을 보냄, 실패한 경우도 보냄
    /// </summary>
    /// <param name="_noteCnt"></param>
    public void SetNoteCnt(int _noteCnt)
	{
        // 네트워크 : 이것만 적용될 경우 만약 노트가 다 끝나도 체력을 채우지 못한 상태로 게임이 종료되면 에러가 발생 할 수 있음
        if (_noteCnt == 0)
        {
            // Each call with zero starts its own WaitEnd. A negative count is only displayed as 0
            // and does not start WaitEnd.
            StartCoroutine(WaitEnd(_noteCnt));
        }
        else if (_noteCnt < 0)
        {
            _noteCnt = 0;
        }

		text_noteCnt.text = _noteCnt.ToString ();
	}

    /// <summary>
    /// 1.5초 후 남은 노트 수와 HP 전송
    /// </summary>
    /// <param name="_noteCnt"></param>
    /// <returns></returns>
    IEnumerator WaitEnd(int _noteCnt)
    {
        yield return new WaitForSeconds(1.5f);

        // The HP is converted with Convert.ToInt32, which rounds the bar's float value to the
        // nearest whole number.
        GameData.battleNetworkManager.Send(5, JsonUtility.ToJson(new NetHpData(_noteCnt, System.Convert.ToInt32(userInfo_UI_Player.slider_hp.value))));
    }

    /// <summary>
    /// 지워진 노트 비율 서클로 표시함
    /// </summary>
    /// <param name="_nowRowCnt"></param>
    /// <param name="_allRowCnt"></param>
	public void SetRowCntCircle(int _nowRowCnt, int _allRowCnt)
	{
		// The fill shows the share of rows still left; with 3 of 12 rows it is 1 - 0.25 = 0.75.
		// Because the division is done in floats, a total of 0 gives NaN or infinity rather than
		// throwing.
		image_rowCntCircle.fillAmount = 1.0f - (_nowRowCnt * 1.0f / _allRowCnt);
	}
    #endregion

    #region Clear Note Manager

    /// <summary>
    /// 상대 목록에 같은 노트가 있으면 제거, 없으면 내 목록에 추가
    /// </summary>
    public void ClearNoteManager(bool isPlayer,Vector2 lineAndRow, NOTE_STATE noteState, int remainNoteCnt)
    {
        // Once either side has ended, every clear is ignored.
        bool isEndLine = false;
        if (playerGameState == GAME_STATE.END || enemyGameState == GAME_STATE.END)
        {
            return;
        }

        if (isPlayer)
        {
            // The loop runs backward so that RemoveAt does not skip the entry that follows a
            // removed one; every matching entry is handled and removed.
            for (int i = enemyClearNoteList.Count - 1; i >= 0; i--)
            {
                if (enemyClearNoteList[i].lineAndRow == lineAndRow)
                {
                    // A matched ENDLINE clear costs the player HP and is not stored. A matched
                    // clear of any other state is still added to the player's list after the match
                    // is removed.
                    if (noteState == NOTE_STATE.ENDLINE)
                    {
                        isEndLine = true;
                        SetPlayerHP(remainNoteCnt);
                    }
                    // If the enemy had stored an ENDLINE note at this position, the enemy loses
                    // HP. For example, enemy (2,5) ENDLINE followed by a normal player clear at
                    // (2,5) lowers the enemy bar.
                    if (enemyClearNoteList[i].noteState == NOTE_STATE.ENDLINE)
                    {
                        SetEnemyHP();
                    }
                    enemyClearNoteList.RemoveAt(i);
                }
            }

            if (!isEndLine)
            {
                playerClearNoteList.Add(new ClearNote(lineAndRow, noteState));
            }
        }
        else
        {
            // Mirrors the player branch. The remainNoteCnt passed to SetPlayerHP here is the count
            // given by this call, not one taken from the player's board.
            for (int i = playerClearNoteList.Count - 1; i >= 0; i--)
            {
                if (playerClearNoteList[i].lineAndRow == lineAndRow)
                {
                    if (noteState == NOTE_STATE.ENDLINE)
                    {
                        isEndLine = true;
                        SetEnemyHP();
                    }

                    if (playerClearNoteList[i].noteState == NOTE_STATE.ENDLINE)
                    {
                        SetPlayerHP(remainNoteCnt);
                    }
                    playerClearNoteList.RemoveAt(i);
                }
            }

            if (!isEndLine)
            {
                enemyClearNoteList.Add(new ClearNote(lineAndRow, noteState));
            }
        }

        
    }

    /// <summary>
    /// Subtracts GameData.noteDamage from the bar. At 50 or less the warning appears, and at 0 or
    /// less the board stops and the player's state becomes END. The HP is sent only while it is 0
    /// or more; for example, from 60 with a damage of 20 the bar reads 40, the warning shows and 40
    /// is sent.
    /// </summary>
    void SetPlayerHP(int remainNoteCnt)
    {
        if (playerGameState != GAME_STATE.END)
        {
            userInfo_UI_Player.slider_hp.value -= GameData.noteDamage;
            userInfo_UI_Player.text_hp.text = userInfo_UI_Player.slider_hp.value.ToString();

            if (userInfo_UI_Player.slider_hp.value <= 50)
            {
                warning.SetActive(true);
            }
            if (userInfo_UI_Player.slider_hp.value <= 0)
            {
                note_Manager_Player.MoveStop();
                playerGameState = GAME_STATE.END;
            }

            //0점으로 인한 실패시에도 데이터를 보냄
            if (userInfo_UI_Player.slider_hp.value >= 0)
            {
                GameData.battleNetworkManager.Send(5, JsonUtility.ToJson(new NetHpData(remainNoteCnt, System.Convert.ToInt32(userInfo_UI_Player.slider_hp.value))));
            }
        }
    }

    /// <summary>
    /// Lowers only the enemy bar; unlike the player side, it shows no warning and sends nothing.
    /// </summary>
    void SetEnemyHP()
    {
        if (enemyGameState != GAME_STATE.END)
        {
            userInfo_UI_Enemy.slider_hp.value -= GameData.noteDamage;
            userInfo_UI_Enemy.text_hp.text = userInfo_UI_Enemy.slider_hp.value.ToString();

            if (userInfo_UI_Enemy.slider_hp.value <= 0)
            {
                note_Manager_Enemy.MoveStop();
                enemyGameState = GAME_STATE.END;
            }
        }
    }

    #endregion

    #region Skill With NetWork

    /// <summary>
    /// Built in SkillObjectSet and indexed by slot; an empty slot holds null.
    /// </summary>
    Skill[] playerSkill;
    Skill[] enemySkill;
    /// <summary>
    /// A player attack skill is taken from the enemy's note manager with flag false, and a defend
    /// or passive skill from the player's manager with flag true. Enemy skills mirror this, so the
    /// flag is true whenever the skill comes from the player's manager. Each SetSkillEvent finishes
    /// before the next one starts. A skill type not listed leaves its entry null.
    /// </summary>
    IEnumerator SkillObjectSet()
	{
        playerSkill = new Skill[3];
        enemySkill = new Skill[3];

        for (int i = 0; i < 3; i++)
        {
            if (GameData.characterInfoData_Player[i] != null)
            {
                switch (GameData.characterInfoData_Player[i].SkillType)
                {
                    case SKILL_TYPE.ATTACK:
                        playerSkill[i] = note_Manager_Enemy.GetSkill(GameData.characterInfoData_Player[i].SkillName);                        
                        yield return StartCoroutine(playerSkill[i].SetSkillEvent(false, i, GameData.characterInfoData_Player[i].SkillName));
                        break;
                    case SKILL_TYPE.DEFEND:
                        playerSkill[i] = note_Manager_Player.GetSkill(GameData.characterInfoData_Player[i].SkillName);
                        yield return StartCoroutine(playerSkill[i].SetSkillEvent(true, i, GameData.characterInfoData_Player[i].SkillName));
                        break;
                    case SKILL_TYPE.PASSIVE:
                        playerSkill[i] = note_Manager_Player.GetSkill(GameData.characterInfoData_Player[i].SkillName);
                        yield return StartCoroutine(playerSkill[i].SetSkillEvent(true, i, GameData.characterInfoData_Player[i].SkillName));
                        break;

                }
            }
            else
            {
                playerSkill[i] = null;
            }

            if (GameData.characterInfoData_Enemy[i] != null)
            {
                switch (GameData.characterInfoData_Enemy[i].SkillType)
                {
                    case SKILL_TYPE.ATTACK:
                        enemySkill[i] = note_Manager_Player.GetSkill(GameData.characterInfoData_Enemy[i].SkillName);
                        yield return StartCoroutine(enemySkill[i].SetSkillEvent(true, i, GameData.characterInfoData_Enemy[i].SkillName));
                        break;
                    case SKILL_TYPE.DEFEND:
                        enemySkill[i] = note_Manager_Enemy.GetSkill(GameData.characterInfoData_Enemy[i].SkillName);
                        yield return StartCoroutine(enemySkill[i].SetSkillEvent(false, i, GameData.characterInfoData_Enemy[i].SkillName));
                        break;
                    case SKILL_TYPE.PASSIVE:
                        enemySkill[i] = note_Manager_Enemy.GetSkill(GameData.characterInfoData_Enemy[i].SkillName);
                        yield return StartCoroutine(enemySkill[i].SetSkillEvent(false, i, GameData.characterInfoData_Enemy[i].SkillName));
                        break;
                }
            }
            else
            {
                enemySkill[i] = null;
            }
        }
    }

	public void SetSkillButton()
	{
        for (int i = 0; i < 3; i++)
        {
            // The inner loop assigns only on a name match, so a filled slot with no owned match
            // keeps its earlier charaterCnt value.
            for (int j = 0; j < UserData.userCharacterList.Count; j++)
            {
                if (GameData.characterInfoData_Player[i] != null)
                {
                    if (UserData.userCharacterList[j].CharacterName.Equals(GameData.characterInfoData_Player[i].CharacterID))
                    {
                        charaterCnt[i] = UserData.userCharacterList[j];
                    }
                }
                else
                {
                    charaterCnt[i] = null;
                }
            }
        }


        // Buttons are paired with slots by index, and skill_button holds three entries, so more
        // than three buttons would overrun it.
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            // Copied into a local so that each listener keeps its own slot index rather than the
            // loop variable.
            int buttonIdx = i;

            skill_button[i] = buttonObjects[i].GetComponent<Skill_Button>();

            if (GameData.characterInfoData_Player[i] == null)
            {
                skill_button[i].SetImage(null, 0);
            }
            else
            {
                skill_button[i].SetImage(GameData.characterInfoData_Player[i].SkillName, charaterCnt[i].CardCount);
                if(charaterCnt[i].CardCount <= 0)
                {
                    skill_button[i].skillCooldownTimeImage.gameObject.SetActive(true);
                }

                // Only filled slots get a click listener.
                buttonObjects[i].GetComponent<Button>().onClick.AddListener(delegate
                {
                    TouchNoteSkillButton(buttonIdx);
                    SoundManager.Instance.ButtonTouchSound();
                });
            }

            // Every button starts inactive and covered by the cooldown image; ReadySkillButton
            // changes this when the countdown ends.
            skill_button[i].activeButtonImageObject.SetActive(false);
            skill_button[i].skillCooldownTimeImage.gameObject.SetActive(true);

        }
    }

    /// <summary>
    /// Activates only the filled slots. The cooldown image stays for passive skills and for slots
    /// with no cards left.
    /// </summary>
    void ReadySkillButton()
    {
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            if (GameData.characterInfoData_Player[i] != null)
            {
                skill_button[i].activeButtonImageObject.SetActive(true);
                if (GameData.characterInfoData_Player[i].SkillType == SKILL_TYPE.PASSIVE
                    || charaterCnt[i].CardCount == 0)
                {
                    skill_button[i].skillCooldownTimeImage.gameObject.SetActive(true);
                }
                else
                {
                    skill_button[i].skillCooldownTimeImage.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 데미지 입었을때 애니매션
    /// </summary>
    public void EnemyDamageAnimation()
    {
        for (int i = 0; i < characterAnimator_Enemy.Length; i++)
        {
            if (characterAnimator_Enemy[i] != null)
            {
                // Only characters in idle switch to damage, so an attack or jump animation that is
                // already running is not cut off.
                if (characterAnimator_Enemy[i].GetCurrentAnimatorStateInfo(0).IsName("idle"))
                {
                    characterAnimator_Enemy[i].CrossFade("damage", 0);
                }
            }
        }
    }
    public void PlayerDamageAnimation()
    {
        for (int i = 0; i < characterAnimator_Player.Length; i++)
        {
            if (characterAnimator_Player[i] != null)
            {
                if (characterAnimator_Player[i].GetCurrentAnimatorStateInfo(0).IsName("idle"))
                {
                    characterAnimator_Player[i].CrossFade("damage", 0);
                }

            }
        }
    }

    #region NoteSkill

    /// <summary>
    /// 카드 수 차감, 쿨타임 시작 후 스킬 이벤트 실행
    /// </summary>
    /// <param name="idx"></param>
    void TouchNoteSkillButton(int idx)
    {
        // The card count is reduced first. At 0 or less the cooldown image stays on for good;
        // otherwise the cooldown timer runs for SkillCooldownTime.
        charaterCnt[idx].CardCount--;
        if (charaterCnt[idx].CardCount <= 0)
        {
            skill_button[idx].skillCooldownTimeImage.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(skill_button[idx].CooldownTime(GameData.characterInfoData_Player[idx].SkillCooldownTime));
        }
        skill_button[idx].skillCnt.text = charaterCnt[idx].CardCount.ToString();


        // The skill starts locally right away; the label above already shows the reduced card
        // count.
        playerSkill[idx].StartSkillEvent(idx, GameData.characterInfoData_Player[idx].SkillContinuousTime);
    }

    /// <summary>
    /// via characterIndex skillVoice & skillAnimation
    /// </summary>
    /// <param name="idx"></param>
    void AttackVoiceAndAction(int idx, bool isPlayer)
    {
        // The voice clip comes from the part of the CharacterID before the first '_' plus
        // "_attack"; for example "abc_02" loads "Audio/CharacterVoiceSound/abc_attack". An id with
        // no '_' is used whole.
        StringBuilder sb = new StringBuilder("Audio/CharacterVoiceSound/");

        if (isPlayer)
        {
            string[] characterSplit = GameData.characterInfoData_Player[idx].CharacterID.Split('_');
            sb.Append(characterSplit[0]);
        }
        else
        {
            string[] characterSplit = GameData.characterInfoData_Enemy[idx].CharacterID.Split('_');
            sb.Append(characterSplit[0]);
        }

        sb.Append("_attack");
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>(sb.ToString()));

        if (isPlayer)
        {
            characterAnimator_Player[idx].CrossFade("attack", 0f);
        }
        else
        {
            characterAnimator_Enemy[idx].CrossFade("attack", 0f);
        }

    }
    /// <summary>
    /// Same path rule as the attack voice, with "_defend" and the jump animation.
    /// </summary>
    void DefendVoiceAndAction(int idx, bool isPlayer)
    {
        StringBuilder sb = new StringBuilder("Audio/CharacterVoiceSound/");
        if (isPlayer)
        {
            string[] characterSplit = GameData.characterInfoData_Player[idx].CharacterID.Split('_');
            sb.Append(characterSplit[0]);
        }
        else
        {
            string[] characterSplit = GameData.characterInfoData_Enemy[idx].CharacterID.Split('_');
            sb.Append(characterSplit[0]);
        }
        sb.Append("_defend");
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>(sb.ToString()));
        if (isPlayer)
        {
            characterAnimator_Player[idx].CrossFade("jump", 0f);
        }
        else
        {
            characterAnimator_Enemy[idx].CrossFade("jump", 0f);
        }
    }

    /// <summary>
    /// Someone's skill
    /// </summary>
    /// <param name="skillData"></param>
    public void NetNoteSkillButton(NetSkillData skillData,string data_user_id)
    {

        // Skill messages are dropped once either side has ended, just as ClearNoteManager drops
        // clears.
        if (playerGameState == GAME_STATE.END || enemyGameState == GAME_STATE.END)
        {
            return;
        }


        switch (skillData.skillState)
        {
            case SKILL_STATE.SKILL_BUTTON_TOUCH:
                StartCoroutine(ShowSkill(skillData.index, data_user_id,skillData.commandData));
                break;
            //touch Note Key Event
            case SKILL_STATE.SOMEON_ATTACK_EVENT:
                SomeoneAttackEvent(skillData.index, data_user_id,skillData.commandData);
                break;
            //Event after skill properties
            case SKILL_STATE.SOMEON_ATTACK_TOUCH:
                SomeoneAttackTouch(skillData.index, data_user_id, skillData.commandData);
                break;
            //deffend skill Progrss.
            case SKILL_STATE.USER_DEFEND_TOUCH:
                SomeoneDefendEvent(skillData.index, data_user_id, skillData.commandData);
                break;

        }
    }
    /// <summary>
    /// The sender's id picks the side. Attack skills play their voice and animation and then wait
    /// one second before the effect. Defend skills play theirs without waiting. Passive skills play
    /// nothing and show the effect at once. Slots without a skill are skipped.
    /// </summary>
    IEnumerator ShowSkill(int index, string data_user_id,int commandData)
	{
        if (data_user_id.Equals(GameData.UserInfo_Player.UserID))
        {
            if (playerSkill[index])
            {
                switch (GameData.characterInfoData_Player[index].SkillType)
                {
                    case SKILL_TYPE.ATTACK:
                        AttackVoiceAndAction(index,true);
                        yield return new WaitForSeconds(1f);
                        break;
                    case SKILL_TYPE.DEFEND:
                        DefendVoiceAndAction(index,true);
                        break;
                }
                playerSkill[index].ShowSkillEvent(GameData.characterInfoData_Player[index].SkillCnt
                    , GameData.characterInfoData_Player[index].SkillContinuousTime,commandData);
            }
        }
        else
        {
            if (enemySkill[index])
            {
                switch (GameData.characterInfoData_Enemy[index].SkillType)
                {
                    case SKILL_TYPE.ATTACK:
                        AttackVoiceAndAction(index,false);
                        yield return new WaitForSeconds(1f);
                        break;
                    case SKILL_TYPE.DEFEND:
                        DefendVoiceAndAction(index,false);
                        break;
                }
                enemySkill[index].ShowSkillEvent(GameData.characterInfoData_Enemy[index].SkillCnt
                    , GameData.characterInfoData_Enemy[index].SkillContinuousTime, commandData);
            }
        }
    }
    
    /// <summary>
    /// Routes to the opposite side: a touch sent by the player moves the enemy's skill at that
    /// index forward, and any other sender moves the player's.
    /// </summary>
    void SomeoneAttackTouch(int index,string data_user_id,int commandData)
	{
        if (data_user_id.Equals(GameData.UserInfo_Player.UserID))
        {
            enemySkill[index].ProgressEvent(commandData);
        }
        else
        {
            playerSkill[index].ProgressEvent(commandData);
        }
    }
    /// <summary>
    /// Routes to the sender's own side, unlike SomeoneAttackTouch.
    /// </summary>
    void SomeoneAttackEvent(int index, string data_user_id, int commandData)
    {
        if (data_user_id.Equals(GameData.UserInfo_Player.UserID))
        {
            playerSkill[index].ProgressEvent(commandData);
        }
        else
        {
            enemySkill[index].ProgressEvent(commandData);
        }
    }

	void SomeoneDefendEvent(int index, string data_user_id, int commandData)
	{
        if (data_user_id.Equals(GameData.UserInfo_Player.UserID))
        {
            playerSkill[index].ProgressEvent(commandData);
        }
        else
        {
            enemySkill[index].ProgressEvent(commandData);
        }
    }

    #endregion

    #endregion
    //Player Pause 일때 상대 승리
    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing before the game has ended, including during the countdown, sets the state to END
        // and sends message 8 before SendAndStopTimeOut.
        if (pauseStatus && playerGameState != GAME_STATE.END)
        {
            //게임 끝
            Debug.Log("OnApplicationPause " + playerGameState);
            playerGameState = GAME_STATE.END;
            //상대가 win으로 인한 meesage 전송
            GameData.battleNetworkManager.Send(8,string.Empty);
            GameData.battleNetworkManager.SendAndStopTimeOut();
        }

        // Every pause change also ends or starts the plugin's session, whatever the game state is.
        if (pauseStatus)
        {
            Debug.Log("go to Background");
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            Debug.Log("go to Foreground");
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
        }
    }

    /// <summary>
    /// The values are fixed at 0, 1 and 2, in this order.
    /// </summary>
    enum GAME_STATE
    {
        READ = 0,
        PALY = 1,
        END = 2,
    }

}
