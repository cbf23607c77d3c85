/*
 * Builds one wall for each SetSkillEvent call, picks the prefab by skill count, and stores the
 * wall in a dictionary keyed by that count. The walls are parented beside the note manager.
 * ShowSkillEvent runs the show, wait and hide timeline for the wall keyed by skillCnt, and plays a
 * hit effect above the chosen side. ProgressEvent raises the wall keyed by commandData. A wall
 * must already exist for a key before Show or Progress looks it up, or the dictionary lookup
 * throws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Wall_Manager : Skill
{
    // 만들어진 벽 list 관리
    Dictionary<int, Wall> activeBlockList = new Dictionary<int, Wall>();
    // 벽이 벽돌 찍히는 이펙트
    GameObject wallEffectObject;
    // 내려찍히는 게임 매니저 타격 이펙트
    GameObject effectObject;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // When isPlayerView is false the count comes from the player data, and otherwise from the
        // enemy data. SkillCnt 3 loads "Skill/Effect/Wall03".
        int wallCnt;
        // 현재 패널 체크후 벽 갯수 체크
        if (!isPlayerView)
            wallCnt = GameData.characterInfoData_Player[index].SkillCnt;
        else
            wallCnt = GameData.characterInfoData_Enemy[index].SkillCnt;

        // 벽 생성 및 리스트에 저장
        StringBuilder wallPath = new StringBuilder("Skill/Effect/Wall0").Append(wallCnt);
        GameObject wallObject = Instantiate(Resources.Load<GameObject>(wallPath.ToString()));
        wallObject.transform.SetParent(note_manager.transform.parent);
        wallObject.SetActive(false);
        Wall wall = wallObject.GetComponent<Wall>();
        wall.Setting(index, wallCnt);
        // Dictionary.Add throws if two calls produce the same wall count.
        activeBlockList.Add(wallCnt, wall);

        // 스킬 초기 설정
        if (effectObject == null)
        {
            // 벽 방향 전환 이펙트
            effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/WallEffectObject"));
            effectObject.SetActive(false);

            // As with the walls above, only the first call sets these fields, because effectObject
            // is then non-null.
            this.isPlayerView = isPlayerView;
            this.skillName = skillName;

            yield return null;
        }
    }

    // 스킬 시작
    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        // 노트 체크 서버 보냄
        if (!isPlayerView)
        {
            Debug.Log(isPlayerView + "  Wall Send Idx : " + idx + ", " + GameData.characterInfoData_Player[idx].SkillCnt);
            GameData.battleNetworkManager.Send((int)BATTLE_PROTOCOL.SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH)));
        }
    }

    // 스킬 연출 시작(서버 체크 다음)
    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        Debug.Log(isPlayerView + "  Wall Get SkillCnt : " + skillCnt);

        // 벽 연출 실행
        StartCoroutine(ShowWall(skillContinuousTime, skillCnt));

        // 방향에 따른 타격 effect
        Direction(isPlayerView);
    }

    // 벽돌 이동 연출
    public override void ProgressEvent(int _commandData)
    {
        // Walls only rise from server progress when isPlayerView is false.
        if (!isPlayerView)
            activeBlockList[_commandData].Up();
    }

    // 벽 연출
    IEnumerator ShowWall(float _time, int skillCnt)
    {
        activeBlockList[skillCnt].gameObject.SetActive(true);

        // 벽 보여줌
        activeBlockList[skillCnt].Show();

        // With _time 5, the wall hides 1.35 + 4.5 = 5.85 seconds after it appears and is
        // deactivated one second later.
        yield return new WaitForSeconds(1.35f);

        // 이동후
        yield return new WaitForSeconds(_time - 0.5f);

        // 사라지기 벽돌
        activeBlockList[skillCnt].Hide();

        yield return new WaitForSeconds(1.0f);

        // 숨김
        activeBlockList[skillCnt].gameObject.SetActive(false);
    }

    // 방향에 따른 Effect 출력
    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        Vector3 pos = isPlayerView ? SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        // The height is forced to 550 whichever side's front position is used.
        pos.y = 550;
        effectObject.transform.localPosition = pos;
        effectObject.SetActive(true);
        StartCoroutine(DamageAnim(isPlayerView));
    }

    // 타격 이펙트 추가
    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Wall"));

        yield return new WaitForSeconds(0.5f);

        if (isPlayerView)
        {
            SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
        }
        else
        {
            SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
        }
    }
}
