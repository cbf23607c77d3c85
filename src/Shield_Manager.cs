/*
 * Shield skill. On the player's view, StartSkillEvent sends a button touch; ShowSkillEvent then
 * places the shield over the note field and shows the effect. CreateShield makes the Shield object
 * once and reuses it, and each cast adds skillCnt to its count through Shield.Reset, capped at 5.
 * On the other side's view the collider stays off, and ProgressEvent applies the count the hit
 * side reports.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shield_Manager : Skill
{
    GameObject shieldObject;
    GameObject effectObject;
    Shield shield;
    int index;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // Setup runs only once; later calls leave the first slot, view and name in place.
        if (effectObject == null)
        {
            // 이펙트 인스턴스화
            effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/ShieldEffect"));
            // 이펙트 비활성화
            effectObject.SetActive(false);

            this.index = index;
            this.isPlayerView = isPlayerView;
            this.skillName = skillName;
            yield return null;
        }
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        if (isPlayerView)
        {
            // 스킬 버튼을 눌렀을 때
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH))); // 특정 커맨드를 보내준다.                                                         
        }
    }

    // => 이 부분은 대부분의 스킬에 쓰임 건드리지 말자~
    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        CreateShield(isPlayerView, skillCnt);
        Direction(isPlayerView); // 연출. 
    }

    void CreateShield(bool isPlayerView, int skillCnt)
    { 
        if (shieldObject == null)
        {
            shieldObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/Shield"));
            shieldObject.transform.SetParent(note_manager.transform.parent);
            shieldObject.transform.localPosition = new Vector3(0, -10.5f, -0.5f);
            // Only the player's side takes hits; Shield.Reset also sets the collider from
            // isPlayerView on every cast.
            if (!isPlayerView)
            {
                shieldObject.GetComponent<BoxCollider2D>().enabled = false;
            }

            shield = shieldObject.GetComponent<Shield>();
            // Hits are reported under the owner's slot, so both sides find this skill again.
            shield.characterIdx = index;
        }
        shieldObject.SetActive(true);
        shield.Reset(isPlayerView,skillCnt);
    }
    public override void ProgressEvent(int _commandData)
    {
        if (!isPlayerView)
        {
            // _commandData is the count left after a hit. TriggerEnter applies it, hiding the
            // shield piece at that count, or the whole shield when it reaches 0.
            shield.TriggerEnter(_commandData);
        }
    }
    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(
            SkillEffect_Manager.Instance.CharacterView);

        var pos = isPlayerView ?
            SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        effectObject.transform.localPosition = pos;

        effectObject.SetActive(true);
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Shield"));
    }
}
