/*
 * Mirror skill. SetSkillEvent creates a hidden effect, and on the other side's view
 * StartSkillEvent sends a button touch with command 0. ShowSkillEvent asks note_manager to change
 * the notes, then shows the effect in front of the side given by isPlayerView. For the player's
 * view the effect is turned 180 degrees about y. DamageAnim then plays two sounds 0.9 s apart and
 * that side's damage animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mirror_Manager : Skill
{
    GameObject effectObject;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // 이펙트 인스턴스화
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/MirrorEffect"));
        // 이펙트 비활성화
        effectObject.SetActive(false);

        this.isPlayerView = isPlayerView;
        this.skillName = skillName;
        yield return null;
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        if (!isPlayerView)
        {
            // 스킬 버튼을 눌렀을 때
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH, 0))); // 특정 커맨드를 보내준다.                                                         
        }
    }

    // => 이 부분은 대부분의 스킬에 쓰임 건드리지 말자~
    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        note_manager.ChangeNote();
        Direction(isPlayerView); // 연출. 
    }

    protected override void Direction(bool isPlayerView)
    {

        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        var pos = isPlayerView ?
            SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        effectObject.transform.localPosition = pos;

        var rotate = isPlayerView ?
            Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 0, 0);
        effectObject.transform.rotation = rotate;

        effectObject.SetActive(true);

        StartCoroutine(DamageAnim(isPlayerView)); // 맞는 연출 도 Direction
    }
    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Mirror1"));

        // The damage animation comes 0.9 s after the first sound, while the effect is already
        // showing.
        yield return new WaitForSeconds(0.9f);
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Mirror2"));
        if (isPlayerView == true)
        {
            SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
        }
        else
        {
            SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
        }
    }
}
