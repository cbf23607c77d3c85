/*
 * Drives the lobby's story-stage list. Start marks each stage open or closed by the user's level
 * and wires the open ones to LoadStoryScene. While the screen is enabled, a
 * LobbyUI_Manager.LevelUp event scrolls to and unlocks the stages that need the new level.
 * Choosing a stage fills the story-battle globals and asks for confirmation, and confirming posts
 * a map-use request whose reply either updates the currency and starts matching or offers to pay
 * in gems instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class UI_Lobby_Story : MonoBehaviour
{
    [SerializeField] private StoryStage[] storyStages;
    [SerializeField] Text mapCountText;

    //스토리관련
    [SerializeField] RectTransform storyRect;
    [SerializeField] ScrollRectEx storyScroll;

    //Sound
    [SerializeField] AudioClip unLockSound;
    [SerializeField] Button adsButton;

    [SerializeField] Sprite mapIcon;
    [SerializeField] Sprite gemIcon;

    PopupMenu popupMenu;
    RewardPopup rewardPopup;

    int mapRequestCount;
    int needMapCount;

    private void Awake()
    {
        // AdsMapRequest runs only through AdsManager's reward-ad flow, and its server reply goes
        // to rewardPopup.
        adsButton.onClick.AddListener(() =>
        {
            AdsManager.Instance.ShowRewardAd(AdsMapRequest);
        });
    }

    private void Start()
    {
        popupMenu = PopupManager.popupMenu;
        rewardPopup = PopupManager.rewardPopup;

        InitStoryUI();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled screen gets no LevelUp callbacks and
        // re-enabling adds no duplicate handler.
        LobbyUI_Manager.LevelUp += NewStory;
    }

    private void OnDisable()
    {
        LobbyUI_Manager.LevelUp -= NewStory;
    }

    private void AdsMapRequest()
    {
        string url = "/event/adReward";
        WWWForm wwwForm = new WWWForm();

        wwwForm.AddField("cmd", AES.AESEncrypt256("req_user_ad_reward"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        wwwForm.AddField("item_type", AES.AESEncrypt256("map"));

        StartCoroutine(WebManager.Instance.RequestWebServer(url, wwwForm, rewardPopup.SetRewardPopup));
    }

    private void NewStory(int level)
    {
        StartCoroutine(OnStoryUIEvent(level));
    }

    public IEnumerator OnStoryUIEvent(int level)
    {
        // Both the lobby snap and the story list stop scrolling for the whole animation and are
        // turned back on at the end.
        LobbyUI_Manager.Instance.SetScrollSnap(false);
        storyScroll.enabled = false;

        yield return new WaitForSeconds(0.75f);

        //unlock 목록
        List<StoryStage> unLockStage = new List<StoryStage>();

        // Only stages whose NeedLevel equals the new level exactly are collected, and each one
        // goes through LockStage before its later UnLockEvent.
        for (int i = 0; i < storyStages.Length; i++)
        {
			if(storyStages[i].NeedLevel == level)
			{
                storyStages[i].LockStage();
                unLockStage.Add(storyStages[i]);
            }
        }

        for (int i = 0; i < unLockStage.Count; i++)
        {
            SoundManager.Instance.EffectSound(unLockSound);
            // Waits for each stage's scroll and unlock animation to finish before starting the
            // next, each with its own sound.
            yield return StartCoroutine(UnLockStage(unLockStage[i]));
        }

        //update complete attain level
        PlayerPrefs.SetInt("AttainLevel", UserData.userInfo.UserLevel);

        LobbyUI_Manager.Instance.SetScrollSnap(true);
        storyScroll.enabled = true;

    }

    private void InitStoryUI()
    {
        // Shows the map count against a fixed 20, for example "7/20".
        StringBuilder mc = new StringBuilder(UserData.userInfo.MapCount.ToString()).Append("/20");
        mapCountText.text = mc.ToString();

        for (int i = 0; i < storyStages.Length; i++)
        {
            int index = i;

            // A stage is open when the user's level is at least its NeedLevel, and only open
            // stages get the click action and their index.
            if (UserData.userInfo.UserLevel >= storyStages[i].NeedLevel)
            {
                storyStages[i].SetStage(true);
                storyStages[i].StoryAction = LoadStoryScene;
                storyStages[i].StoryIndex = index;
            }
            else
            {
                storyStages[i].SetStage(false);
            }
        }
    }

    IEnumerator UnLockStage(StoryStage story)
    {
        Vector2 from = storyRect.anchoredPosition;
        // The target y is the stage's local y negated, so the content shifts by that amount to
        // bring the stage to the list's origin.
        Vector2 to = new Vector2(0f, story.transform.localPosition.y * -1f);

        float t = 0f;
        while (t < 1f)
        {
            // t grows by 2 per second, so the scroll takes about half a second, and Vector2.Lerp
            // clamps t at 1.
            t += 2f * Time.deltaTime;
            storyRect.localPosition = Vector2.Lerp(from, to, t);
            yield return null;
        }
        story.UnLockEvent();

        yield return new WaitForSeconds(0.75f);
    }

    /// <summary>
    /// Called from a stage with its index and map cost; the index also serves as the opponent id in
    /// the story-battle match data.
    /// </summary>
    public void LoadStoryScene(int index, int amount)
    {
        SoundManager.Instance.ButtonTouchSound();
        UserData.storyIndex = index;

        GameData.matchData.opponentId = index.ToString();
        UserData.storyType = StoryType.BeforeBattle;
        GameData.battleType = BATTLE_TYPE.S;
        GameData.matchData.battleType = "S";

        SetCharacter();

        // Kept so that the gem fallback can charge three gems for each map.
        needMapCount = amount;

        string str = Local_UGUI_Text.language_ui_text["story_start_check"];
        string yes = Local_UGUI_Text.language_ui_text["yes"];
        string no = Local_UGUI_Text.language_ui_text["no"];

        StringBuilder input = new StringBuilder(str).Append("\n");

        // Only the yes button spends maps, and the no button passes no action.
        popupMenu.SetTwoButton(input.ToString(), yes, () => UseMapStory(amount),
                       no, null);

        popupMenu.SetSubMessage(mapIcon, amount.ToString());
        popupMenu.PopupObject.SetActive(true);
    }

    void ChangeScene(string wwwStr)
    {
        UI_LobbyFight.Instance.MatchingStart();
    }

    private void SetCharacter()
    {
        // Fills each player character slot from the user's entered names: a null name clears the
        // slot, the last matching CharacterID wins, and a name with no match leaves the slot as it
        // was.
        for (int j = 0; j < UserData.userEnterCharacterNameArray.Length; j++)
        {
            if (UserData.userEnterCharacterNameArray[j] == null)
            {
                GameData.characterInfoData_Player[j] = null;
            }
            else
            {
                for (int i = 0; i < CharacterInfoData.characterInfoDataList.Count; i++)
                {
                    if (UserData.userEnterCharacterNameArray[j].Equals(CharacterInfoData.characterInfoDataList[i].CharacterID))
                    {
                        GameData.characterInfoData_Player[j] = CharacterInfoData.characterInfoDataList[i];
                    }
                }
            }
        }

        GameData.UserInfo_Player = UserData.userInfo;
    }


	#region Cost_OperateCode

	/// <summary>
	/// 로비에 맵을 요청한다
	/// </summary>
	/// <param name="mapCount">요청 맵 개수</param>
	private void UseMapStory(int mapCount)
	{
		// Shows a waiting message while the request is in flight, and MapRequestResult replaces it
		// with the reply.
		popupMenu.PopupObject.SetActive(true);
		popupMenu.SetMessage(Local_UGUI_Text.language_ui_text["server_waiting"]);

		string url = "/account/useMap";
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("cmd", AES.AESEncrypt256("story_use_usermap"));
		wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
		wwwForm.AddField("map_count", AES.AESEncrypt256(mapCount.ToString()));

		StartCoroutine(WebManager.Instance.RequestWebServer(url, wwwForm, MapRequestResult));
	}

	private void UseGemStory()
	{
		string url = "/account/useMap";
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("cmd", AES.AESEncrypt256("story_use_usergem"));
		wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
		// Charges three gems per needed map, so a 2-map stage costs 6 gems, the same figure
		// MapRequestResult shows in its sub message.
		wwwForm.AddField("gem_count", AES.AESEncrypt256((needMapCount * 3).ToString()));

		StartCoroutine(WebManager.Instance.RequestWebServer(url, wwwForm, MapRequestResult));
	}


	/// <summary>
	/// 맵을 사용하고, 맵을 소지하지 않으면 젬을 지불하고 사용한다.
	/// </summary>
	/// <param name="wwwStr">성공하면 결과를 UI변경, 실패하면 실패 알림</param>
	private void MapRequestResult(string wwwStr)
	{
        // The reply is SerializeCostModifyResult as JSON, where costType "M" means maps and "G"
        // means gems.
        SerializeCostModifyResult costModifyResult = JsonUtility.FromJson<SerializeCostModifyResult>(wwwStr);

        switch (costModifyResult.resultCode)
        {
            case (int)CostModifyCode.Success:
                popupMenu.SetMessage(Local_UGUI_Text.language_ui_text["server_waiting"]);

                if (costModifyResult.costType.Equals("M"))
                    UserData.userInfo.MapCount = costModifyResult.currentValue;
                else if (costModifyResult.costType.Equals("G"))
                    UserData.userInfo.GemCount = costModifyResult.currentValue;
                
                // The scene change waits for a session check, and ChangeScene ignores its string
                // and starts matching.
                WebManager.Instance.CheckSession(ChangeScene);
                break;

            case (int)CostModifyCode.ServerError:
                popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["server_not_response_notice"],
                Local_UGUI_Text.language_ui_text["popup_cancel"], null);
                break;

            case (int)CostModifyCode.RequestError:
			case (int)CostModifyCode.NotEnoughCost:
				popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["user_request_error"],
						Local_UGUI_Text.language_ui_text["popup_cancel"], null);
				break;

			case (int)CostModifyCode.MapNotEnough:
                // Running out of maps on a map request offers the gem route, while running out of
                // gems on a gem request only reports it.
                if (costModifyResult.costType.Equals("M"))
				{
					StringBuilder input = new StringBuilder(Local_UGUI_Text.language_ui_text["map_need"]).Append("\n");
					popupMenu.SetTwoButton(input.ToString(), Local_UGUI_Text.language_ui_text["yes"], UseGemStory,
						Local_UGUI_Text.language_ui_text["no"], null);
					popupMenu.SetSubMessage(gemIcon, (needMapCount * 3).ToString());
				}
				else if(costModifyResult.costType.Equals("G"))
				{
                        popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text["gem_need"],
                       Local_UGUI_Text.language_ui_text["popup_cancel"], null);
				}
                break;
        }

        // The popup is shown again for every code, and a code not listed leaves the previous
        // message in place.
        popupMenu.PopupObject.SetActive(true);
    }
	#endregion
}
