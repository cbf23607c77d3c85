/*
 * Runs lobby matchmaking over two NetworkManager links: a matching-server link and a battle-server
 * link. Start waits a second, connects to the matching server, and polls until the link is up and
 * GameData.isSSL is set. It then sends CONNECT and starts a loop that sends a LIFE heartbeat once
 * per second and reconnects if the link drops. MatchingStart runs a sequence that sends DATA and
 * shows a waiting popup until Receive marks the state MATCHED; it then connects to the battle
 * server and sends REDAY, and the server's REDAY reply changes scene. The coroutines and the
 * Receive callback share matchingState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MatchingManager : MonoBehaviour
{
    public static string MATCHING_SERVER_IP     = "game-server.example";
    public static int    MATCHING_SERVER_PORT   = 52230;
    public static string BATTLE_SERVER_IP       = "game-server.example";
    public static int    BATTLE_SERVER_PORT     = 52232;

    /// <summary>
    /// CONNECT lets MatchingStart run, MATCHED ends the wait in MatchingSequence, and DisConnect
    /// resets the state to DISCONNECTED.
    /// </summary>
    MatchingState matchingState = MatchingState.DISCONNECTED;

    [SerializeField]
    NetworkManager              battleNetworkManager;
    NetworkManager              matchingNetworkManager;
    PopupMenu                   popupMenu;
    /// <summary>
    /// Coroutine handles are kept so DisConnect, NOTFOUND handling and NetworkCheck can stop the
    /// exact running instance.
    /// </summary>
    IEnumerator                 matchingSequence;
    IEnumerator                 connectToBattleServer;
    IEnumerator                 networkCheck;
    MessagePopup                messagePopup;

    #region

    private void Awake()
    {
        // Stored in GameData so code outside this class can reach the battle connection made here.
        GameData.battleNetworkManager = battleNetworkManager;
        // The matching link must be a NetworkManager on this same GameObject; without one, the
        // later ConnectionCheck calls throw.
        matchingNetworkManager = GetComponent<NetworkManager>();   
    }

    void Start()
    {
        popupMenu = PopupManager.popupMenu;
        messagePopup = PopupManager.messagePopup;
        StartCoroutine(ConnectMatchingServer());
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    #endregion
    
    //1.매칭 시작(호출)
    public void MatchingStart()
    {
        // Only from the idle connected state, so a running sequence keeps its handle.
        if (matchingState == MatchingState.CONNECT)
        {
            matchingSequence = MatchingSequence();
            StartCoroutine(matchingSequence);
        }
    }

    public void BattleSetting()
    {
        // Sets a normal battle in both the enum and the string field of matchData.
        GameData.battleType = BATTLE_TYPE.N;
        GameData.matchData.battleType = "N";

        //Local 네트워크용 UserData 세팅
        GameData.UserInfo_Player = UserData.userInfo;

        //Local 배틀용 캐릭터 데이터 세팅#
        for (int i = 0; i < UserData.userEnterCharacterNameArray.Length; i++)
        {
            // Empty slots stay null, so each index in characterInfoData_Player lines up with the
            // entry array.
            if (UserData.userEnterCharacterNameArray[i] == null)
            {
                GameData.characterInfoData_Player[i] = null;
            }
            else
            {
                // Linear search by CharacterID; with duplicate IDs the last match wins, and a name
                // with no match leaves the slot's previous value.
                for (int j = 0; j < CharacterInfoData.characterInfoDataList.Count; j++)
                {
                    if (UserData.userEnterCharacterNameArray[i].Equals(CharacterInfoData.characterInfoDataList[j].CharacterID))
                    {
                        GameData.characterInfoData_Player[i] = CharacterInfoData.characterInfoDataList[j];
                    }
                }
            }
        }
    }

    //서버에 접속
    void ConnectToServer(string ip, int port)
    {
        // Receive handles every message that arrives on the matching link.
        matchingNetworkManager.Connect(ip, port, Receive);
    }

    IEnumerator ConnectMatchingServer()
    {
        yield return new WaitForSeconds(1.0f);
        ConnectToServer(MATCHING_SERVER_IP, MATCHING_SERVER_PORT);
        // Polls once per frame with no timeout, and only moves on when the TCP link is up and
        // GameData.isSSL is true.
        while (true)
        {
            // This only logs the problem; the ConnectionCheck call below still runs and throws on
            // null.
            if (matchingNetworkManager == null)
            {
                Debug.LogError("matchingNetworkManager == null");
            }
            //매칭 서버에 대한 연결 확인
            if (matchingNetworkManager.ConnectionCheck() == TcpClientManager.NetworkState.CONNECTION
                && GameData.isSSL)
            {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        // CONNECT is sent first, then the state becomes CONNECT and the heartbeat loop starts; the
        // server's CONNECT reply opens the invite popup in Receive.
        MatchingSend(MatchingProtocol.CONNECT);
        matchingState = MatchingState.CONNECT;
        networkCheck = NetworkCheck();
        StartCoroutine(networkCheck);
    }

    //매칭 서버와 연결 끊음
    public void DisConnect()
    {
        // Turns back on the lobby scrolling that MatchingSequence turned off.
        LobbyUI_Manager.Instance.SetScrollSnap(true);
        // matchingSequence is null until MatchingStart, and StopCoroutine(null) throws.
        if (matchingSequence != null)
        {
            StopCoroutine(matchingSequence);
        }
        matchingState = MatchingState.DISCONNECTED;
        matchingNetworkManager.Disconnect();
    }

    //배틀 서버 접속 완료 후 게임 씬으로 이동
    private void MatchingComplete()
    {
        // Counts started matches in PlayerPrefs; a missing key reads as 0, so the first match
        // stores 1.
        int playCount = PlayerPrefs.GetInt("play count");
        PlayerPrefs.SetInt("play count", ++playCount);
        SoundManager.Instance.BackGroundAudioStop();
        // Closes the matching link before the scene change; the battle connection stays open.
        DisConnect();

        if (GameData.battleType == BATTLE_TYPE.STORY)
        {
            GameSceneManager.Instance.ChangeScene("03_StoryScene");
        }
        else
        {
            GameSceneManager.Instance.ChangeScene("02_Game");
        }
    }

    //패킷 조합 후 전송
    void MatchingSend(MatchingProtocol _protocol)
    {
        // Every packet is a NetUserData built from the protocol and serialized with JsonUtility.
        matchingNetworkManager.Send(UnityEngine.JsonUtility.ToJson(new NetUserData(_protocol)));
        // Only DATA moves the state to MATCHING; other protocols leave the state unchanged.
        if (_protocol == MatchingProtocol.DATA)
        {
            matchingState = MatchingState.MATCHING; //매칭 중 설정
        }
    }

    //상태에 따라 프로토콜 분기.
    void Receive(string msg)
    {   
        JsonData jsonMsg = JsonMapper.ToObject(msg);
        // The "protocol" field must match an enum name, or Enum.Parse throws; parsed values with
        // no case below are ignored.
        switch ((MatchingProtocol)System.Enum.Parse(typeof(MatchingProtocol), jsonMsg["protocol"].ToString()))
        {
            // The server's reply to the REDAY that ConnectToBattleServer sent.
            case MatchingProtocol.REDAY:
                popupMenu.gameObject.SetActive(false);
                MatchingComplete();
                break;
            case MatchingProtocol.DATA:
                // Stores the assigned battle id and AI flag; MATCHED then releases the wait loop
                // in MatchingSequence.
                GameData.matchData.battleID = jsonMsg["battle_id"].ToString();
                GameData.matchData.aiFlag = jsonMsg["ai_flag"].ToString();
                matchingState = MatchingState.MATCHED;
                break;
            case MatchingProtocol.LIFE:
                // LIFE from the server means the opponent left. This state also stops NetworkCheck
                // from replacing this popup.
                matchingState = MatchingState.OTHERDISCONNECT;
                popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["opponent_disconnection"],
                    Local_UGUI_Text.language_ui_text["popup_cancel"], () => { DisConnect(); });
                break;
            case MatchingProtocol.CONNECT:
                // The confirm action marks the match as invited, fills the battle data and starts
                // matching, which works only while the state is still CONNECT.
                messagePopup.SetMessagePopup(10.0f, Local_UGUI_Text.language_ui_text["matching_induce"],
                    Local_UGUI_Text.language_ui_text["battle"],
                    Local_UGUI_Text.language_ui_text["close"],
                    () => { GameData.isInduce = "true"; BattleSetting(); MatchingStart(); });
                messagePopup.gameObject.SetActive(true);
                break;
            //매칭이 불가한 상대
            case MatchingProtocol.NOTFOUND:
                // The server refused the pairing, so the popup is shown, the link is closed and
                // the sequence is stopped.
                popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["matching_aready"],
                    Local_UGUI_Text.language_ui_text["close"], null);
                DisConnect();
                StopCoroutine(matchingSequence);
                break;
        }
    }

    //대전 상대를 찾는 시퀀스
    IEnumerator MatchingSequence()
    {
        if (matchingState != MatchingState.CONNECT)
        {
            StopCoroutine(matchingSequence);
            yield break;
        }

        // START blocks any further MatchingStart call while this sequence runs.
        matchingState = MatchingState.START;
        LobbyUI_Manager.Instance.SetScrollSnap(false);
        if (matchingState != MatchingState.DISCONNECTED)
        {
            MatchingSend(MatchingProtocol.DATA);

            // Story battles only show a message. Multiplayer battles show a cancel button that
            // calls DisConnect, which stops this coroutine.
            if (GameData.battleType == BATTLE_TYPE.STORY)//싱글
            {
                popupMenu.SetMessage(Local_UGUI_Text.language_ui_text["match_find_ai"]);
            }
            else//멀티
            {
                if (GameData.battleType == BATTLE_TYPE.N)
                {
                    popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["find_opponent"],
                    Local_UGUI_Text.language_ui_text["popup_cancel"],
                    () => { DisConnect(); });
                }
                else
                {
                    popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["match_opponent_response_waiting"],
                    Local_UGUI_Text.language_ui_text["popup_cancel"],
                    () => { DisConnect(); });
                }
            }
            popupMenu.PopupObject.SetActive(true);
            popupMenu.ShowMatchingAnim(true);
            // 매칭 완료 대기
            while (true)
            {
                // No timeout here; the wait ends only on MATCHED or when the coroutine is stopped.
                if (matchingState == MatchingState.MATCHED)
                {
                    break;
                }
                yield return null;
            }
            popupMenu.SetMessage(Local_UGUI_Text.language_ui_text["server_waiting"]);
            // 배틀 서버 접속
            connectToBattleServer = ConnectToBattleServer();
            // Yields until the battle link is up and REDAY has been sent.
            yield return StartCoroutine(connectToBattleServer);
        }
    }

    //배틀 서버 접속
    IEnumerator ConnectToBattleServer()
    {
        // No callback is given, so this class does not read battle-server messages.
        battleNetworkManager.Connect(BATTLE_SERVER_IP, BATTLE_SERVER_PORT);

        while (true)
        {
            // Checks once per frame, at the end of the frame, with no limit on attempts.
            yield return new WaitForEndOfFrame();
            if (battleNetworkManager.ConnectionCheck() == TcpClientManager.NetworkState.CONNECTION)
            {
                break;
            }
        }
        // The timeout check starts only once connected. REDAY then tells the matching server this
        // client is ready.
        battleNetworkManager.StartTimeOutCheck();
        MatchingSend(MatchingProtocol.REDAY);
    }

    //연결 체크 & 서버에 생존 신고(계속)
    IEnumerator NetworkCheck()
    {
        // Runs once per second from the first successful connect until the network drops or the
        // matching link is lost.
        while (true)
        {
            // 인터넷 연결 체크
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Skipped when the opponent already dropped, so only that popup stays up; checked
                // before DisConnect, which resets the state.
                if (matchingState != MatchingState.OTHERDISCONNECT)
                {
                    // Shown here too, for a drop while idle, when no matching popup is open.
                    popupMenu.PopupObject.SetActive(true);
                    popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["network_unstable"],
                    Local_UGUI_Text.language_ui_text["popup_cancel"],
                    () => { DisConnect(); });
                }
                DisConnect();
                break;
            }
            // 매칭 서버 체크
            if (matchingNetworkManager.ConnectionCheck() != TcpClientManager.NetworkState.CONNECTION)
            {
                // Resets the state and starts a new ConnectMatchingServer, which starts a fresh
                // NetworkCheck once connected, then stops this loop through its stored handle.
                matchingState = MatchingState.DISCONNECTED;
                StartCoroutine(ConnectMatchingServer());
                StopCoroutine(networkCheck);
            }
            else
            {
                // Heartbeat that tells the matching server this client is still connected.
                MatchingSend(MatchingProtocol.LIFE);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
