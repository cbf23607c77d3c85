using System;
using UnityEngine;

/// <summary>
/// Reward reply; itemType says how the nested JSON in resultData is read ("enterCard", "map").
/// </summary>
[Serializable]
public class RewardData
{
    public string itemType;
    public string resultData;
}
