/*
 * Paint skill that splashes paint particles over cells of the same 5-by-4 note grid the ice blocks
 * use. The other side's view sends the button touch. When the skill shows there, SetParticle picks
 * a free cell every 0.5 s and sends it as an attack event. Each cell that reaches ProgressEvent is
 * splashed by CreateParticle and freed 2 s later. Particles are pooled on paintParticleList and
 * come back through ResetEffect. Direction shows the slime effect in front of the matching side,
 * and DamageAnim plays three hits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Paint_Manager : Skill, EffectManager
{
    // 이펙트 선언
    GameObject effectObject;
    int index;

    Stack<GameObject> paintParticleList = new Stack<GameObject>();
    bool[] setPointCheck = new bool[20];

    Vector2 startPos = new Vector2(-6.3f, -9.7f);
    float width = 4.2f;
    float height = 3.6f;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // 이펙트 인스턴스화
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/SlimeParticle"));
        // 이펙트 비활성화
        effectObject.SetActive(false);
        this.index = index;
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
        // Only the caster's view picks the cells; both views splash them from the echo.
        if (!isPlayerView)
            StartCoroutine(SetParticle(index, skillContinuousTime));
        Direction(isPlayerView); // 연출. 
    }

    IEnumerator SetParticle(int _characterIdx, float _skillContinuousTime)
    {
        int number = 0;
        // One cell goes out every 0.5 s until the time runs out. 3 s sends 6 cells; 1.2 s sends 3,
        // at 1.2, 0.7 and 0.2 left.
        while (_skillContinuousTime > 0)
        {
            // Retries random cells until a free one comes up; a cell becomes free again only
            // through Clear, 2 s after its splash.
            while (true)
            {
                number = Random.Range(0, 20);
                if (setPointCheck[number] == false)
                {
                    setPointCheck[number] = true;
                    break;
                }
            }
            // 스킬을 발동 시킨 캐릭터가 적용을 받는 캐릭터이므로 극복키를 받는 캐릭터와는 다르게 넣어줘야한다.
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(
                new NetSkillData(_characterIdx, SKILL_STATE.SOMEON_ATTACK_EVENT, number)));
            
            yield return new WaitForSeconds(0.5f);
            _skillContinuousTime -= 0.5f;
            
        } 
        
    }

    public override void ProgressEvent(int commandData)
    { 
        CreateParticle(commandData);
    }
    void CreateParticle(int number)
    {
        GameObject particle;
        if (paintParticleList.Count == 0)
        {
            particle = Instantiate(Resources.Load<GameObject>("Skill/Effect/PaintParticle"));
            particle.GetComponent<Effect>().effectManager = this;
            particle.transform.SetParent(note_manager.transform.parent);
        }
        else
        {
            particle = paintParticleList.Pop();
            particle.SetActive(true);
        }

        Vector2 pos = startPos;
        pos.y += number % 5 * height;
        // Same mapping as the ice blocks, with row number % 5 and column number / 5. Cell 7 gives
        // x = -6.3 + 4.2 = -2.1 and y = -9.7 + 2 * 3.6 = -2.5.
        pos.x += number / 5 * width;
        particle.transform.localPosition = pos;
        // Each splash holds its cell for 2 s; then Clear makes the cell pickable again.
        StartCoroutine(Clear(number));
    }

    IEnumerator Clear(int _number)
    {
        yield return new WaitForSeconds(2f);
        setPointCheck[_number] = false;
    }

    public void ResetEffect(GameObject effectObject) // 이펙트를 초기화 및 비활성화
    {
        effectObject.SetActive(false);
        paintParticleList.Push(effectObject);
    }

    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(
            SkillEffect_Manager.Instance.CharacterView);

        var pos = isPlayerView ?
            SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        pos.z = -600;
        var rotate = isPlayerView ?
            Quaternion.Euler(-90, 90, -90) : Quaternion.Euler(-90, -90, -90);
        
        effectObject.transform.rotation = rotate;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.localPosition = pos;

        effectObject.SetActive(true);

        StartCoroutine(DamageAnim(isPlayerView)); // 맞는 연출 도 Direction
    }

    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        // Three hits 1.8 s apart, the first 1.8 s after the effect shows, so the damage runs for
        // 5.4 s.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(1.8f);
            if (isPlayerView == true)
            {
                SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
            }
            else
            {
                SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
            }
            SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Paint"));

        }
    }
}
