using System;

/// <summary>
/// One skill's localised name and description.
/// </summary>
[Serializable]
public class SkillText
{
    public string name;
    public string description;
}
