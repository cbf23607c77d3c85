/*
 * Rotation skill: tilts this object's transform for the skill's duration and shows an effect by a
 * character. On the other side's view, StartSkillEvent picks the direction, 1 or -1, and sends it
 * as the command. ShowSkillEvent uses that command for the tilt. At the same time it runs
 * ShowCharacterAnimation, which shows the effect and then the damage animation.
 */
using System.Collections;
using UnityEngine;

public class Rotation_Manager : Skill
{
    float percent;
    int count;
    GameObject effectObject;

    int direction;
    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // 이펙트 인스턴스화
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/RotationEffect"));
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
            // A -1 is always followed by 1, so the direction never comes up -1 twice in a row.
            // Otherwise 0 or 1 is drawn and 0 becomes -1. The field starts at 0, so the first cast
            // is drawn.
            if (direction == -1)
            {
                direction = 1;
            }
            else
            {
                direction = Random.Range(0, 2);
                if (direction == 0)
                {
                    direction = -1;
                }
            }

            // 스킬 버튼을 눌렀을 때
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH, direction))); // 특정 커맨드를 보내준다.                                                         
        }
    }

    // => 이 부분은 대부분의 스킬에 쓰임 건드리지 말자~
    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        
        StartCoroutine(ShowRotation(skillContinuousTime, commandData));
        StartCoroutine(ShowCharacterAnimation(isPlayerView));
    }

    IEnumerator ShowRotation(float _time, int _direction)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Rotation1"));
        yield return new WaitForSeconds(1.15f);
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Rotation2"));
        // Tilts about z by +8 degrees for direction 1 and -8 for -1, holds for _time seconds, then
        // levels back to 0.
        transform.eulerAngles = new Vector3(0, 0, 8 * _direction);
        yield return new WaitForSeconds(_time);
        transform.eulerAngles = new Vector3(0, 0, 0);
    }
    IEnumerator ShowCharacterAnimation(bool _isPlayer)
    {
        
        yield return new WaitForSeconds(0.3f);
        effectObject.transform.SetParent(
            SkillEffect_Manager.Instance.CharacterView);
        // The effect appears in front of the side opposite to _isPlayer, and DamageAnim plays on
        // the _isPlayer side 0.7 s later.
        var pos = _isPlayer ?
            SkillEffect_Manager.Instance.enemyFrontPosition : SkillEffect_Manager.Instance.playerFrontPosition;


        var rotate = _isPlayer ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0);
        effectObject.transform.localPosition = pos;
        effectObject.transform.rotation = rotate;
        effectObject.SetActive(true);
        yield return new WaitForSeconds(0.7f);
        StartCoroutine(DamageAnim(_isPlayer)); // 맞는 연출 도 Direction
    }

    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        if (isPlayerView == true)
        {
            SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
        }
        else
        {
            SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
        }
        yield return null;
    }
}
