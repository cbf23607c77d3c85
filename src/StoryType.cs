using UnityEngine;

/// <summary>
/// Which part of the story scene to show.
/// </summary>
public enum StoryType
{
    BeforeBattle,
    AfterBattle,
}
