using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for each skill's effect; subclasses override only the hooks they need, and the base
/// versions do nothing beyond storing the view side and name.
/// </summary>
public class Skill : MonoBehaviour
{
    // Note_Manager 받아오기
    [HideInInspector] public Note_Manager note_manager;
    // 현재 패널에 있는 캐릭터 인지 Enemy 캐릭터인지 체크
    [HideInInspector] public bool isPlayerView;
    // 스킬 이름
    [HideInInspector] public string skillName;

    // 초기화, 현재 패널의 캐릭터인지 체크 
    public virtual IEnumerator SetSkillEvent(bool isPlayerView, int characterIdx, string skillName)
    {
        this.isPlayerView = isPlayerView;
        this.skillName = skillName;
        yield return null;
    }

    // 실제 스킬 시작 및 이펙트 실행
    public virtual void StartSkillEvent(int idx, float skillContinuousTime)
    { }
    // 스킬 이펙트 보여줌, 가속 경우 하나가 더 실행 이므로..
    public virtual void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    { }
    // 필요시에만 이펙트 추가로 진행
    public virtual void ProgressEvent(int commandData)
    { }

    // 방향에 따른 Direction
    protected virtual void Direction(bool isPlayerView)
    { }

    // 각 스킬 종류에 따른 추가 연출
    protected virtual IEnumerator DamageAnim(bool isPlayerView)
    { return null; }


    /// <summary>
    /// Pairs an object name with a count; nothing shown reads it.
    /// </summary>
    public class SkillObject
    {
        // 오브젝트 이름
        public string objectName;
        // 오브젝트 갯수
        public int objectCnt;

        public SkillObject()
        { }

        public SkillObject(string objectName, int objectCnt)
        {
            this.objectName = objectName;
            this.objectCnt = objectCnt;
        }
    }
}
