using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chest kinds sent with the login data.
/// </summary>
public static class ChestInfoData
{
    public static List<ChestInfo> chestInfoList = new List<ChestInfo>();
}
