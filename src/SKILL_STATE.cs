using UnityEngine;

/// <summary>
/// Phase of a networked skill event (sent as a number inside skill packets).
/// </summary>
public enum SKILL_STATE
{
    SKILL_BUTTON_TOUCH,
    SOMEON_ATTACK_EVENT,
    SOMEON_ATTACK_TOUCH,
    USER_DEFEND_TOUCH,
}
