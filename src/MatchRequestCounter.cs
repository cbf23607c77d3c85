using UnityEngine;

/// <summary>
/// Asks the web server whether a battle request to another user is allowed and, when it is,
/// starts a friendly match against that user.
/// </summary>
public class MatchRequestCounter : MonoBehaviour
{
    public static MatchRequestCounter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MatchRequestCounter)) as MatchRequestCounter;
            }

            return instance;
        }
    }
    static MatchRequestCounter instance = null;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 대전 요청이 가능한지 서버에 확인한다.
    /// </summary>
    public void CheckSendUserBattleRequestToWeb(string targetUserId, string matchLabel, string extra)
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_match_request"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        wwwForm.AddField("target_id", AES.AESEncrypt256(targetUserId));
        wwwForm.AddField("match_label", AES.AESEncrypt256(matchLabel));
        wwwForm.AddField("extra", AES.AESEncrypt256(extra));

        StartCoroutine(WebManager.Instance.RequestWebServer("/social/matchRequest", wwwForm, (wwwStr) => MatchRequestResult(wwwStr, targetUserId)));
    }

    void MatchRequestResult(string wwwStr, string targetUserId)
    {
        SerializeMatchReqUserModifyResult result = JsonUtility.FromJson<SerializeMatchReqUserModifyResult>(wwwStr);
        // No reply at all is shown as a server error.
        int resultCode = result == null ? 2 : result.resultCode;

        // costType "T" carries the player's revenge ticket count after the request.
        if (result != null && "T".Equals(result.costType))
        {
            UserData.userInfo.RevengeTicket = result.currentValue;
        }

        string key;
        switch (resultCode)
        {
            case 1:
                StartFriendlyMatch(targetUserId);
                return;
            case 2:
                key = "server_not_response_notice";
                break;
            case 4:
                key = "revenge_ticket_need";
                break;
            default:
                key = "user_request_error";
                break;
        }

        PopupManager.popupMenu.PopupObject.SetActive(true);
        PopupManager.popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text[key],
            Local_UGUI_Text.language_ui_text["popup_ok"], null);
    }

    /// <summary>
    /// Sets up an F battle against the target with the player's deck, then starts matching;
    /// MatchingManager.BattleSetting is not used because it sets the rank type.
    /// </summary>
    void StartFriendlyMatch(string targetUserId)
    {
        GameData.battleType = BATTLE_TYPE.F;
        GameData.matchData.battleType = "F";
        GameData.matchData.opponentId = targetUserId;

        for (int j = 0; j < UserData.userEnterCharacterNameArray.Length; j++)
        {
            GameData.characterInfoData_Player[j] = null;

            if (UserData.userEnterCharacterNameArray[j] != null)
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

        MatchingManager matchingManager = FindObjectOfType(typeof(MatchingManager)) as MatchingManager;
        matchingManager.MatchingStart();
    }
}
