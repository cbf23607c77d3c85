/*
 * Record for one owned chest: its inventory index, chest id, name, and registration and open times
 * stored as text. The constructors fill every field, and the four-argument one leaves the name
 * empty.
 */
using UnityEngine;

public class UserGetChestBox
{
    /*---------------------------
     *  구매한 시간
     *  상자 인덱스
     *  열린 시간 / 현재 시간 남은 시간
     *  
     * ---------------------------*/

    public int invenIdx;
    public int chestId;
    public string chestName;
    public string regTime;
    public string openTime;

    public UserGetChestBox()
    {
        invenIdx = 0;
        chestId = 0;
        chestName = string.Empty;
        regTime = string.Empty;
        openTime = string.Empty;
    }

    public UserGetChestBox(int _index, int _chestId, string _getTime, string _openTime)
    {
        invenIdx = _index;
        chestId = _chestId;
        chestName = string.Empty;
        regTime = _getTime;
        openTime = _openTime;
    }

    public UserGetChestBox(int _index, int _chestId, string _name, string _getTime, string _openTime)
    {
        invenIdx = _index;
        chestId = _chestId;
        chestName = _name;
        regTime = _getTime;
        openTime = _openTime;
    }

    /// <summary>
    /// Clears every field except invenIdx, so the entry keeps its slot index while its contents go
    /// back to the default constructor's values.
    /// </summary>
    public void SetDefault()
    {
        chestId = 0;
        chestName = string.Empty;
        regTime = string.Empty;
        openTime = string.Empty;
    }
}
