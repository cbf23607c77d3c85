using System.Collections;
using UnityEngine;

public class Slow_Manager : Skill
{
    // 코루틴
    IEnumerator showSlow;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        this.isPlayerView = isPlayerView;
        this.skillName = skillName;
        yield return null;
    }

    // 스킬 시작
    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        // 코루틴 있으면
        if (showSlow != null)
        {
            // 기존 코루틴 취소 및 재실행
            StopCoroutine(showSlow);
        }

        // Restarting replaces any slow still running, so a second cast extends the slow to a full
        // new duration instead of stacking.
        showSlow = Slow(skillContinuousTime);
        StartCoroutine(showSlow);
    }

    // 스킬 연출
    IEnumerator Slow(float _time)
    {
        // 노트 속도 늦추기
        note_manager.MoveNote(100f);

        // 시간 지난 후
        yield return new WaitForSeconds(_time);

        // 다시 원래 속도로
        note_manager.MoveNote(500f);
    }
}
