/*
 * Copy skill. SetSkillEvent creates a hidden effect and stores the slot, view side and skill name,
 * which the later calls read. On the player's view, StartSkillEvent only sends a button-touch
 * message, and the effect appears when ShowSkillEvent runs. On the other view it appears at once.
 * Direction parents the effect to the character view, puts it at the slot's position on the
 * matching side and shows it.
 */
using System.Collections;
using UnityEngine;

public class Copy_Manager : Skill
{
    GameObject effectObject;
    [HideInInspector] int index;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/CopyEffect"));
        effectObject.SetActive(false);
        this.index = index;
        this.isPlayerView = isPlayerView;
        this.skillName = skillName;
        yield return null;
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        if (isPlayerView)
        {
            // 스킬 버튼을 눌렀을 때
            // 특정 커맨드를 보내준다. 
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH)));
        }
        else Direction(isPlayerView); // 이 경우는 AI일 때만
    }

    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        Direction(isPlayerView);
    }

    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        // index is the slot stored by SetSkillEvent, so SetSkillEvent must run before any
        // Direction call.
        effectObject.transform.localPosition = isPlayerView ?
            SkillEffect_Manager.Instance.player[index] : SkillEffect_Manager.Instance.enemy[index];
        effectObject.SetActive(true);
    }
}
