using UnityEngine;

/// <summary>
/// One playable character and its skill. SkillName + "_Manager" is the skill component type and
/// "Skill/Image/" + SkillName its icon.
/// </summary>
public class Character
{
    public string CharacterID { get; }
    public int CharacterLevel { get; }
    public string SkillName { get; }
    public int SkillCnt { get; }
    public float SkillContinuousTime { get; }
    public float SkillCooldownTime { get; }
    public SKILL_TYPE SkillType { get; }

    public Character(string characterId, int characterLevel, string skillName, int skillCnt,
                     float skillContinuousTime, float skillCooldownTime, SKILL_TYPE skillType)
    {
        CharacterID = characterId;
        CharacterLevel = characterLevel;
        SkillName = skillName;
        SkillCnt = skillCnt;
        SkillContinuousTime = skillContinuousTime;
        SkillCooldownTime = skillCooldownTime;
        SkillType = skillType;
    }
}
