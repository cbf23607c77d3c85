using System;

/// <summary>
/// One skill's localised texts; the game reads none of them.
/// </summary>
[Serializable]
public class SkillText
{
}
