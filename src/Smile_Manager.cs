/*
 * Turns the next several active notes white and plays a surprise-box hit on the chosen side.
 * SetSkillEvent creates the effect object once. StartSkillEvent only reports the button touch to
 * the server when isPlayerView is false. ShowSkillEvent adds to a shared pending count, restarts
 * the note-changing coroutine and starts the hit animation. ChangeSprite polls the note manager's
 * active notes every frame and changes notes it has not touched yet until the count runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Smile_Manager : Skill
{
    // 노트 방향 전환 이미지
    GameObject effectObject;

    // 노트 이미지 변경 코루틴
    IEnumerator changeSprite;
    // 변경한 노트 체크
    List<Note_Event> changeImageNoteList = new List<Note_Event>();
    // 체크할 생성된 노트 체크
    int changeNoteCnt;

    /// <summary>
    /// Fields are set only on the first call, while effectObject is still null. Later calls keep
    /// the first isPlayerView and skillName and finish without yielding.
    /// </summary>
    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // 스킬 초기 설정
        if (effectObject == null)
        {
            // 별 방향 전환하는 오브젝트
            effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/SupriseBox"));
            effectObject.SetActive(false);
            effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
            Vector3 pos = isPlayerView ? SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
            effectObject.transform.localPosition = pos;

            this.isPlayerView = isPlayerView;
            this.skillName = skillName;

            yield return null;
        }
    }

    // 스킬 시작
    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        // 서버에 노트 체크 보냄
        if (!isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)BATTLE_PROTOCOL.SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH)));
        }
    }


    // 스킬 연출
    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        // 코루틴 있으면
        if (changeSprite != null)
        {
            // 기존 코루틴 취소 및 재실행
            StopCoroutine(changeSprite);
        }
        // The count builds up, so 3 notes still pending plus skillCnt 2 leaves 5 to change. The
        // list of changed notes is a field, so notes that the stopped coroutine already changed
        // are skipped.
        changeNoteCnt += skillCnt;

        changeSprite = ChangeSprite();
        StartCoroutine(changeSprite);

        // 방향 전환
        Direction(isPlayerView);
    }

    // 생성된 노트 체크인경우 이미지 변경 체크
    IEnumerator ChangeSprite()
    {
        while (changeNoteCnt > 0)
        {
            // The break only leaves this for loop. The while loop then ends after the frame wait,
            // because the count is already zero or below.
            for (int i = 0; i < note_manager.activeNoteEventList.Count; i++)
            {
                if (!changeImageNoteList.Contains(note_manager.activeNoteEventList[i]))
                {
                    note_manager.activeNoteEventList[i].NoteChangeImage(Color.white);
                    changeImageNoteList.Add(note_manager.activeNoteEventList[i]);

                    changeNoteCnt--;

                    if (changeNoteCnt <= 0)
                        break;
                }
            }
            // Waiting a frame lets notes spawned later be picked up on the next pass. The loop
            // keeps going until enough new notes have appeared.
            yield return new WaitForEndOfFrame();
        }

        // The list is cleared only once the count is used up, so a note changed in one run can be
        // changed again by a later skill.
        changeImageNoteList.Clear();
    }

    // 방향 전환
    protected override void Direction(bool isPlayerView)
    {
        effectObject.SetActive(true);
        StartCoroutine(DamageAnim(isPlayerView));
    }

    /// <summary>
    /// Timeline: a sound, the first damage animation after 0.5 seconds, then two sounds and a
    /// second damage animation 1.4 seconds later.
    /// </summary>
    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/SupriseBox"));

        yield return new WaitForSeconds(0.5f);

        if (isPlayerView)
        {
            SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
        }
        else
        {
            SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
        }

        yield return new WaitForSeconds(1.4f);

        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Boom"));
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/SupriseBox2"));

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
