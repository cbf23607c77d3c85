/*
 * Bomb skill. StartSkillEvent stores the character index and, on the player's own view, sends the
 * skill packet. ShowSkillEvent then clears up to skillCnt active notes on the player's view and
 * shows the bomb effect at that character's position on either view. The effect object is created
 * once and reused.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Bomb_Manager : Skill
{
    GameObject effectObject;
    int index;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // Only the first call creates the effect and records isPlayerView and skillName; later
        // calls change nothing.
        if (effectObject == null)
        {
            effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/BombEffectObject"));
            effectObject.SetActive(false);
            this.isPlayerView = isPlayerView;
            this.skillName = skillName;
            yield return null;
        }
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        // Direction reads this for the effect position, so StartSkillEvent must run first on this
        // instance or the index stays 0.
        index = idx;

        if (isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH, 0)));
        }
    }

    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        if (isPlayerView)
        {
            ClearNote(skillCnt);
        }
        Direction(isPlayerView);
    }

    void ClearNote(int skillCnt)
    {
        // Clamps to the list size, then calls Collision from index skillCnt - 1 down to 0. With 5
        // active notes and skillCnt 3 that is indices 2, 1, 0; with 2 active notes it is 1, 0.
        if (note_manager.activeNoteEventList.Count < skillCnt)
        {
            skillCnt = note_manager.activeNoteEventList.Count;
        }

        for (int i = skillCnt - 1; i >= 0; i--)
        {
            note_manager.activeNoteEventList[i].Collision();
        }
    }

    protected override void Direction(bool isPlayerView)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Boom"));

        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        effectObject.transform.localPosition = (isPlayerView) ? SkillEffect_Manager.Instance.player[index]: SkillEffect_Manager.Instance.enemy[index];
        effectObject.transform.localScale = Vector3.one;
        effectObject.SetActive(true);
    }
}
