using UnityEngine;

/// <summary>
/// One chest kind: its id, localised name and unlock time.
/// </summary>
public class ChestInfo
{
    public int chestId;
    public string chestName;
    public int unlockTime;
}
