/*
 * Holds a friendly match's requesting user id, target user id, battle type and time as strings;
 * the constructor and ClearData both set every field to empty.
 */
using UnityEngine;

public class FriendlyMatchData
{
    public string requestUserId;
    public string targetUserId;
    public string battleType;
    public string time;

    public FriendlyMatchData()
    {
        requestUserId = string .Empty;
        targetUserId = string .Empty;
        battleType = string .Empty;
        time = string .Empty;
    }

    public void ClearData()
    {
        requestUserId = string .Empty;
        targetUserId = string .Empty;
        battleType = string .Empty;
        time = string .Empty;
    }
}
