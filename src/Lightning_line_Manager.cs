/*
 * Lightning-line skill with two parts: a lightning object on the note field over the column given
 * by index, and an effect by the character. SetSkillEvent creates both hidden and must run first.
 * On the player's view, StartSkillEvent only sends a button touch. ShowSkillEvent shows the
 * lightning for skillContinuousTime, then places the effect and plays its sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lightning_line_Manager : Skill
{
    GameObject lightningObject;
    Animator lightningAnimator;
    GameObject effectObject;
    IEnumerator showLightning;
    [HideInInspector]
    public int index;


    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        this.index = index;

        lightningObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/Lightning"));
        lightningObject.transform.SetParent(note_manager.transform.parent);
        lightningAnimator = lightningObject.GetComponent<Animator>();
        lightningObject.SetActive(false);

        // 이펙트 인스턴스화
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/LightningEffect"));
        // 이펙트 비활성화
        effectObject.SetActive(false);

        this.isPlayerView = isPlayerView;       
        this.skillName = skillName;
        yield return null;
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        if (isPlayerView)
        {
            // 스킬 버튼을 눌렀을 때
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH))); // 특정 커맨드를 보내준다.                                                         
        }
    }

    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        // A new cast stops the running display first, so the earlier timer can't hide the new
        // lightning early.
        if (showLightning != null)
        {
            StopCoroutine(showLightning);
        }
        showLightning = ShowLightning(skillContinuousTime);
        StartCoroutine(showLightning);


        Direction(isPlayerView); // 연출.
    }

    IEnumerator ShowLightning(float _time)
    {
        // The column x is (index - 1) * 4.2, so index 0 gives -4.2, 1 gives 0 and 2 gives 4.2.
        lightningObject.transform.localPosition = new Vector3(
            (index - 1) * 4.2f, -10, 0);
        lightningObject.SetActive(true);
        // The Hide animation gets the last 0.5 s, so the whole display lasts _time seconds.
        yield return new WaitForSeconds(_time - 0.5f);
        lightningAnimator.CrossFade("Hide", 0);
        yield return new WaitForSeconds(0.5f);
        lightningObject.SetActive(false);
    }

    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        effectObject.transform.localPosition = isPlayerView ?
            SkillEffect_Manager.Instance.player[index] : SkillEffect_Manager.Instance.enemy[index];
        effectObject.SetActive(true);

        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/LightingLine"));
    }
}
