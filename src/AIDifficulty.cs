using UnityEngine;

/// <summary>
/// Computer opponent difficulty; the values are the settings dropdown indexes.
/// </summary>
public enum AIDifficulty
{
    Easy,
    Nomal,
    Hard,
}
