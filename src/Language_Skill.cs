using UnityEngine;

/// <summary>
/// Data asset of localised skill texts keyed by skill id.
/// </summary>
public class Language_Skill : ScriptableObject
{
    public SerializableDictionary<string, SkillText> data = new SerializableDictionary<string, SkillText>();
}
