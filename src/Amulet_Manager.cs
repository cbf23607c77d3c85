/*
 * Runs the amulet skill, placing up to 20 amulets on a grid of 4 columns by 5 rows, with each slot
 * tracked in amuletCheck. On the opponent's view, StartSkillEvent picks a random free slot and
 * sends it. ShowSkillEvent receives that slot as commandData, creates the amulet and plays the
 * effect and damage animation. An amulet goes away when touched (Clear), when ProgressEvent names
 * it on the opponent's view, or when AIwork clears it, and ResetObject then frees its slot. Amulet
 * objects and particles are pooled in stacks and reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Amulet_Manager : Skill, EffectManager
{
    GameObject effectObject;
    Stack<GameObject> amuletObjectList = new Stack<GameObject>();
    Stack<GameObject> amuletParticleList = new Stack<GameObject>();
    /// <summary>
    /// Slots created so far, in order; read only by AIwork, which prunes numbers whose amulet has
    /// been reset.
    /// </summary>
    List<int> amuletIndex = new List<int>();
    /// <summary>
    /// Active amulets keyed by slot; Add in CreateAmulet throws on a slot already present, so a
    /// slot must pass through ResetObject before it is shown again.
    /// </summary>
    Dictionary<int, Amulet> activeAmuletObjectList = new Dictionary<int, Amulet>();
    [HideInInspector] public int index;

    /// <summary>
    /// One flag per grid slot, set true when picked and false again in ResetObject; the length 20
    /// matches the Random.Range(0, 20) pick.
    /// </summary>
    bool[] amuletCheck = new bool[20];

    /// <summary>
    /// Grid origin and cell spacing for CreateAmulet: columns step by width along x, rows by height
    /// along y.
    /// </summary>
    Vector2 startPos = new Vector2(-6.3f, -9.7f);
    float width = 4.2f;
    float height = 3.6f;

    public override IEnumerator SetSkillEvent(bool isPlayerView, int characterIdx, string skillName)
    {
        
        // Every slot starts free on each skill setup.
        for (int i = 0; i < amuletCheck.Length; i++)
        {
            amuletCheck[i] = false;
        }

        // A new effect object is made on each call and stays hidden until Direction places and
        // shows it.
        effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/AmuletSkillEffect"));
        effectObject.SetActive(false);
        
        index = characterIdx;
        this.isPlayerView = isPlayerView;
        this.skillName = skillName;

        // The AI loop runs only on the opponent's view and only when the match's aiFlag is "A".
        if (!isPlayerView)
        {
            if (GameData.matchData.aiFlag.Equals("A"))
            {
                StartCoroutine(AIwork());
            }
        }
        yield return null;
    }

    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        // With all 20 slots taken or picked there is no free slot to pick, so the call does nothing.
        if (Array.IndexOf(amuletCheck, false) < 0) { return; }

        if (!isPlayerView)
        {
            int num = 0;
            while (true)
            {
                // Range with int bounds excludes 20, giving 0 to 19; the guard above ensures a
                // free slot exists, so the retry loop ends.
                num = UnityEngine.Random.Range(0, 20);
                if (!amuletCheck[num])
                {
                    amuletCheck[num] = true;
                    break;
                }
            }
            GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH, num)));
        }
    }

    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        StartCoroutine(CreateAmulet(commandData));
        Direction(isPlayerView);
    }

    public override void ProgressEvent(int _commandData)
    {
        // Only the opponent's view resets here; the indexer throws if the slot has no active
        // amulet.
        if (!isPlayerView)
        {
            StartCoroutine(activeAmuletObjectList[_commandData].Reset());
        }
    }

    public void Clear(int _commandData)
    {
        StartCoroutine(activeAmuletObjectList[_commandData].Reset());
    }

    IEnumerator CreateAmulet(int _number)
    {
        // Row is _number % 5 and column is _number / 5. Slot 7 is row 2, y = -9.7 + 2 * 3.6 =
        // -2.5, and column 1, x = -6.3 + 4.2 = -2.1. Slot 19 lands at (6.3, 4.7).
        Vector3 pos = new Vector3(startPos.x, startPos.y, -0.2f);
        pos.y += (_number % 5) * height;
        pos.x += (_number / 5) * width;

        GameObject particle = GetParticle();
        particle.SetActive(true);
        particle.transform.localPosition = pos;

        GameObject amuletObject = GetObject();
        amuletObject.SetActive(true);
        var amulet = amuletObject.GetComponent<Amulet>();
        amulet.ShowAni(_number);
        amuletObject.transform.localPosition = pos;
        activeAmuletObjectList.Add(_number, amulet);
        amuletIndex.Add(_number);

        yield return null;
    }

    public void ResetEffect(GameObject effectObject)
    {
        effectObject.SetActive(false);
        amuletParticleList.Push(effectObject);
    }

    public void ResetObject(GameObject amuletObject, int index)
    {
        // Undoes StartSkillEvent and CreateAmulet: the slot becomes pickable again and its key is
        // free for a new Add.
        amuletCheck[index] = false;
        activeAmuletObjectList.Remove(index);
        amuletObject.SetActive(false);
        amuletObjectList.Push(amuletObject);
    }

    GameObject GetObject()
    {
        // New instances are bound once through SetAmulet and parented beside the note manager;
        // popped ones keep that binding.
        if (amuletObjectList.Count == 0)
        {
            GameObject amuletObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/Amulet"));
            var amulet = amuletObject.GetComponent<Amulet>();
            amulet.SetAmulet(this);
            amuletObject.transform.SetParent(note_manager.transform.parent);
            return amuletObject;
        }
        else
        {
            GameObject result = amuletObjectList.Pop();
            result.SetActive(true);
            return result;
        }
    }

    GameObject GetParticle()
    {
        if (amuletParticleList.Count == 0)
        {
            GameObject particle = Instantiate(Resources.Load<GameObject>("Skill/Effect/AmuletParticle"));
            // Links the particle to this manager, whose ResetEffect deactivates it and pushes it
            // back for reuse.
            particle.GetComponent<Effect>().effectManager = this;
            particle.transform.SetParent(note_manager.transform.parent);
            return particle;
        }
        else
        {
            GameObject result = amuletParticleList.Pop();
            result.SetActive(true);
            return result;
        }
    }

    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Amulet1"));


        Vector3 targetPos =
            isPlayerView ? SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        
        effectObject.transform.localPosition = targetPos;
        // A negative x scale on the enemy side mirrors the effect.
        effectObject.transform.localScale = (isPlayerView) ? new Vector3(108.0f, 98.0f, 98.0f) : new Vector3(-108.0f, 98.0f, 98.0f);
        effectObject.SetActive(true);

        StartCoroutine(DamageAnim(isPlayerView));
    }

    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        // The second sound and damage animation come 0.66 s after Direction shows the effect; with
        // isPlayerView the player's side plays the damage animation, otherwise the enemy's.
        yield return new WaitForSeconds(0.66f);
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/Amulet2"));
        if (isPlayerView)
        {
            SkillEffect_Manager.Instance.GameManager.PlayerDamageAnimation();
        }
        else
        {
            SkillEffect_Manager.Instance.GameManager.EnemyDamageAnimation();
        }
    }


    /// <summary>
    /// Every 1.75 s clears the next listed slot that is still active. Slots that have already gone
    /// are skipped by TryGetValue, and taken off the list after each pass.
    /// </summary>
    IEnumerator AIwork()
    {
        while (true)
        {
            if (amuletIndex.Count >= 1)
            {
                // Each step waits 1.75 s, so listed amulets are handled one at a time; Count is
                // read each step, so numbers appended during the pass are reached too.
                for(int i=0;i< amuletIndex.Count; i++)
                {
                    yield return new WaitForSeconds(1.75f);
                    Amulet amulet;
                    if (activeAmuletObjectList.TryGetValue(amuletIndex[i], out amulet))
                    {
                        StartCoroutine(amulet.Reset());
                    }
                }
                // Keeps only numbers still active, so a slot reset by a touch or by ProgressEvent
                // drops out.
                amuletIndex.RemoveAll(number => !activeAmuletObjectList.ContainsKey(number));
            }
            // Yields a frame per loop so the endless loop does not stall the game while the list
            // is empty.
            yield return null;
        }

    }
}
