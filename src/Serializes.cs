using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 전적 검색 검색Data
/// </summary>
[System.Serializable]
public class SerializeSearchList
{
    /// <summary>
    /// Serializable with public fields so Unity's JsonUtility can fill these from server responses;
    /// field names must match the JSON keys exactly.
    /// </summary>
    public int resultCode;
    public List<SerializeUserData> searchDataList;
}
/// <summary>
/// 친구 리스트 데이터
/// </summary>
[System.Serializable]
public class SerializeFriendList
{
    public int resultCode;
    public List<SerializeUserData> friendListData;
    /// <summary>
    /// Parallel to friendListData; entries are matched to users by userId, not by position.
    /// </summary>
    public List<SerializeBattleResult> friendBattleResultList;
}

[System.Serializable]
public class SerializeUserData
{
    public string userId;
    public string userName;
    public int magPoint;
    public string facebookId;
    /// <summary>
    /// Declared long so large server-side log indexes do not overflow an int.
    /// </summary>
    public long logIndex;
    public string battleTime;
}

[System.Serializable]
public class SerializeBattleResult
{
    public string userId;
    public string result1;
    public string result2;
    public string result3;
}

/// <summary>
/// 이벤트 응모 결과 데이터
/// </summary>
[System.Serializable]
public class SerializeEventResult
{
    public int resultCode;
}

/// <summary>
/// 전적 검색 결과 데이터
/// </summary>
[System.Serializable]
public class SerializeBattleRecordData
{
    public int resultCode;
    public List<SerializeUserData> opponentDataList;
    public List<SerializeBattleResult> battleRecordDataList;
}

/// <summary>
/// 일반 시스템 데이터
/// </summary>
[System.Serializable]
public class SerializeWebResultData
{
    public int resultCode;
    /// <summary>
    /// Holds a separate success flag next to resultCode, so callers may need to check both.
    /// </summary>
    public bool result;
    public string message;
    public string sendTime;
}

/// <summary>
/// Ranking 모음 데이터
/// </summary>
[System.Serializable]
public class SerializeRankingDataList
{
    public int resultCode;
    public string rankingType;
    public string rankingUpdatedDate;
    public List<SerializeRankingData> rankingDataList;
    /// <summary>
    /// Holds the requesting user's own rank, kept apart from the listed page of rankings.
    /// </summary>
    public SerializeUserRankingData userRankingData;
}

/// <summary>
/// 랭킹 data
/// </summary>
[System.Serializable]
public class SerializeRankingData
{
    public int ranking;
    public string userId;
    public string userName;
    public int magPoint;
    public string facebookId;
}

/// <summary>
/// 유저 랭킹 data
/// </summary>
[System.Serializable]
public class SerializeUserRankingData
{
    public string userId;
    public string userName;
    public int ranking;
}

/// <summary>
/// Pairs a tab button with the content objects it shows, set up in the Inspector.
/// </summary>
[System.Serializable]
public class UI_Tap
{
    public Button tapButton;
    public GameObject[] tapContent;
}

/// <summary>
/// Lacks [System.Serializable]; JsonUtility still fills it when it is the type read, since only
/// nested classes need the attribute.
/// </summary>
public class SerializeCostModifyResult
{
    public int resultCode;
    public string costType;
    public int currentValue;
}
