/*
 * Loads the friend list and the ranking list from the web server and shows them in reusable row
 * objects. OnEnable sends both requests. Each reply handler fills rows by index through
 * GetFriendRow or GetRankingRow, which clone a template only when the reply is longer than any
 * earlier one. Rows past the reply's length are reset and hidden. SocialPopup calls
 * RemoveFriendListData after a successful delete. The remaining public methods turn server result
 * codes and ranking places into sprites and localized labels.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friends and ranking screen: loads both lists from the web server each time it is enabled and
/// fills pooled row objects cloned from the row templates.
/// </summary>
public class Social_Manager : MonoBehaviour
{
    public static Social_Manager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(Social_Manager)) as Social_Manager;
            }

            return instance;
        }
    }
    static Social_Manager instance = null;

    public Sprite facebookDefaultProfileSprite;

    [Header("친구리스트")]
    [SerializeField] Transform friendListContent;
    [SerializeField] FriendListDataChanger friendListRowTemplate;

    [Header("랭킹")]
    [SerializeField] Transform rankingListContent;
    [SerializeField] RankingDataChanger rankingRowTemplate;
    /// <summary>
    /// Medal sprites of places 1, 2 and 3, in that order.
    /// </summary>
    [SerializeField] Sprite[] rankingSprites = new Sprite[3];

    [Header("전투결과")]
    [SerializeField] Sprite battleWinSprite;
    [SerializeField] Sprite battleLoseSprite;
    [SerializeField] Sprite battleDrawSprite;

    List<FriendListDataChanger> friendRowList = new List<FriendListDataChanger>();
    List<RankingDataChanger> rankingRowList = new List<RankingDataChanger>();

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Both requests run at the same time. Their replies may arrive in either order, and each
        // one touches only its own row list.
        RequestFriendList();
        RequestRankingList();
    }

    /// <summary>
    /// 친구 리스트를 서버에 요청한다.
    /// </summary>
    void RequestFriendList()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_friend_list"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(WebManager.Instance.RequestWebServer("/social/friendList", wwwForm, FriendListResult));
    }

    /// <summary>
    /// 랭킹 리스트를 서버에 요청한다.
    /// </summary>
    void RequestRankingList()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_ranking_list"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(WebManager.Instance.RequestWebServer("/social/ranking", wwwForm, RankingListResult));
    }

    void FriendListResult(string wwwStr)
    {
        SerializeFriendList result = JsonUtility.FromJson<SerializeFriendList>(wwwStr);

        // A failed or empty reply returns before any row is touched, so the rows from the last
        // successful load stay on screen.
        if (result == null || result.resultCode != 1 || result.friendListData == null)
        {
            Debug.Log("Friend list request failed : " + wwwStr);
            return;
        }

        int count = result.friendListData.Count;

        for (int i = 0; i < count; i++)
        {
            SerializeUserData friend = result.friendListData[i];
            // Returns the pooled row for index i, or a new clone, so the same row objects are
            // reused on every reload.
            FriendListDataChanger row = GetFriendRow(i);

            row.SetFriendListDefaultData(friend.userId, friend.userName, friend.magPoint, friend.facebookId);

            // The result list is matched to the friend by userId, not by position.
            SerializeBattleResult battleResult = null;
            if (result.friendBattleResultList != null)
            {
                battleResult = result.friendBattleResultList.Find(data => data.userId == friend.userId);
            }

            // A friend with no entry and one whose three results are all empty both get the empty
            // state.
            if (battleResult == null
                || (string.IsNullOrEmpty(battleResult.result1) && string.IsNullOrEmpty(battleResult.result2) && string.IsNullOrEmpty(battleResult.result3)))
            {
                row.SetFriendBattleLatelyResultEmpty();
            }
            else
            {
                row.SetFriendBattleLatelyResult(battleResult.result1, battleResult.result2, battleResult.result3);
            }

            row.SetGameObjectActive(true);
        }

        // Rows left over from a longer earlier list are cleared and hidden.
        for (int i = count; i < friendRowList.Count; i++)
        {
            // Only rows that are still active are reset. Rows already hidden, for example by
            // RemoveFriendListData, are skipped.
            if (friendRowList[i].GetGameObjectActive())
            {
                friendRowList[i].ResetFriendListData();
                friendRowList[i].SetGameObjectActive(false);
            }
        }
    }

    FriendListDataChanger GetFriendRow(int index)
    {
        // Indexes are asked for in order 0, 1, 2 and so on, so a new clone always lands at the
        // requested index. Example: with 5 pooled rows, index 3 returns row 3, and index 5 clones
        // a sixth row that is stored at index 5.
        if (index < friendRowList.Count)
        {
            return friendRowList[index];
        }

        FriendListDataChanger row = Instantiate(friendListRowTemplate);
        row.SetParentTransform(friendListContent);
        friendRowList.Add(row);

        return row;
    }

    void RankingListResult(string wwwStr)
    {
        SerializeRankingDataList result = JsonUtility.FromJson<SerializeRankingDataList>(wwwStr);

        if (result == null || result.resultCode != 1 || result.rankingDataList == null)
        {
            Debug.Log("Ranking request failed : " + wwwStr);
            return;
        }

        int count = result.rankingDataList.Count;

        for (int i = 0; i < count; i++)
        {
            SerializeRankingData data = result.rankingDataList[i];
            RankingDataChanger row = GetRankingRow(i);

            row.SetRankingData(data.ranking, data.userId, data.userName, data.magPoint, data.facebookId);
            row.gameObject.SetActive(true);
        }

        // Unlike the friend rows, every leftover ranking row is reset and hidden, whether it is
        // active or not.
        for (int i = count; i < rankingRowList.Count; i++)
        {
            rankingRowList[i].SetDefaultRankingData();
            rankingRowList[i].gameObject.SetActive(false);
        }
    }

    RankingDataChanger GetRankingRow(int index)
    {
        if (index < rankingRowList.Count)
        {
            return rankingRowList[index];
        }

        RankingDataChanger row = Instantiate(rankingRowTemplate);
        row.transform.SetParent(rankingListContent);
        rankingRowList.Add(row);

        return row;
    }

    /// <summary>
    /// 삭제된 친구의 행을 비우고 숨긴다.
    /// </summary>
    public void RemoveFriendListData(string friendId)
    {
        for (int i = 0; i < friendRowList.Count; i++)
        {
            // Every active row with this id is hidden, not only the first. The other rows keep
            // their places, and the hidden slot is filled again on the next reload.
            if (friendRowList[i].GetGameObjectActive() && friendRowList[i].friendId == friendId)
            {
                friendRowList[i].ResetFriendListData();
                friendRowList[i].SetGameObjectActive(false);
            }
        }
    }

    /// <summary>
    /// 모든 친구 행의 상세 정보 패널을 닫는다.
    /// </summary>
    public void SetFriendListDefaultAddonPanel()
    {
        for (int i = 0; i < friendRowList.Count; i++)
        {
            // Runs over hidden pooled rows as well as the visible ones.
            friendRowList[i].SetDefaultAddOnPanel();
        }
    }

    /// <summary>
    /// Result codes sent by the server: "W" win, "L" lose, "D" draw; any other code gives null.
    /// </summary>
    public Sprite GetBattleResultBackgroundSprite(string result)
    {
        // Any code other than these three, including null or an empty string, gives null. A caller
        // has to handle a missing sprite.
        switch (result)
        {
            case "W":
                return battleWinSprite;
            case "L":
                return battleLoseSprite;
            case "D":
                return battleDrawSprite;
            default:
                return null;
        }
    }

    /// <summary>
    /// Localized label of a result code; any other code gives an empty string.
    /// </summary>
    public string GetBattleResultString(string result)
    {
        // The label is looked up in the localized table on each call, so it is always in the
        // language currently loaded.
        switch (result)
        {
            case "W":
                return Local_UGUI_Text.language_ui_text["battle_result_win"];
            case "L":
                return Local_UGUI_Text.language_ui_text["battle_result_lose"];
            case "D":
                return Local_UGUI_Text.language_ui_text["battle_result_draw"];
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Medal sprite of places 1 to 3; other places give null.
    /// </summary>
    public Sprite GetRankingImageSprite(int ranking)
    {
        // The upper bound is the array's length. Example with three sprites: place 1 gives
        // rankingSprites[0] and place 3 gives rankingSprites[2], while place 0, a negative place
        // or place 4 gives null.
        if (ranking >= 1 && ranking <= rankingSprites.Length)
        {
            return rankingSprites[ranking - 1];
        }

        return null;
    }
}
