using System;

/// <summary>
/// One row of the CharacterData asset; skill_type is a SKILL_TYPE name.
/// </summary>
[Serializable]
public class CharacterDataRow
{
    public string character_id;
    public int character_level;
    public string skill_id;
    public int skill_cnt;
    public float skill_continuous_time;
    public float skill_cooldown_time;
    public string skill_type;
}
