using System;
using UnityEngine;

/// <summary>
/// One card obtained from opening a chest or using a coupon.
/// </summary>
[Serializable]
public class SerializeOpenResultCard
{
    public string cardName;
    public int cardCount;
}
