using UnityEngine;

/// <summary>
/// Skill category; the names are the skill_type strings of the CharacterData asset. ATTACK
/// skills act on the opponent's note field, DEFEND and PASSIVE on the owner's.
/// </summary>
public enum SKILL_TYPE
{
    ATTACK,
    DEFEND,
    PASSIVE,
}
