/*
 * Carries a skill slot index and state, plus a command value that stays 0 when the two-argument
 * constructor is used.
 */
using UnityEngine;

public class NetSkillData
{
    public int index;
    public SKILL_STATE skillState;
    public int commandData;

    public NetSkillData(int _index, SKILL_STATE _skillState)
    {
        index = _index;
        skillState = _skillState;
    }

    public NetSkillData(int _index, SKILL_STATE _skillState, int _commandData)
    {
        index = _index;
        skillState = _skillState;
        commandData = _commandData;
    }
}
