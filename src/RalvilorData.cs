using UnityEngine;

/// <summary>
/// The chosen computer-opponent difficulty (saved in PlayerPrefs "difficulty").
/// </summary>
public static class RalvilorData
{
    public static AIDifficulty difficulty = AIDifficulty.Easy;
}
