/*
 * Ice-block skill that spreads blocks over a grid of 20 cells, 5 rows by 4 columns, on the note
 * field. The non-player view picks free cells, packs them two decimal digits each into one command
 * and sends it. ShowSkillEvent unpacks the command, and CreateIceBlock shows a particle and then a
 * pooled block in each cell. iceBlockCheck marks cells in use and activeBlockList maps cells to
 * live blocks; ResetObject undoes both when a block returns. Against an AI opponent, AIwork also
 * clears blocks over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ice_Block_Manager : Skill,EffectManager
{
    GameObject effectObject;
    AudioClip iceClearAudio;


    [HideInInspector]
    public int index;
    bool[] iceBlockCheck = new bool[20];


    Vector2 startPos = new Vector2(-6.3f, -9.7f);
    float width = 4.2f;
    float height = 3.6f;

    Stack<GameObject> iceBlockList = new Stack<GameObject>();
    Stack<GameObject> iceBlockParticleList = new Stack<GameObject>();
    List<int> iceBlockIndex = new List<int>();
    Dictionary<int,Ice_Block> activeBlockList = 
        new Dictionary<int, Ice_Block>();

    public override IEnumerator SetSkillEvent(bool isPlayerView, int index, string skillName)
    {
        // Setup runs only once; later calls find effectObject set and return without yielding.
        if (effectObject == null)
        {
            for (int i = 0; i < iceBlockCheck.Length; i++)
                iceBlockCheck[i] = false;

            effectObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/IceHit"));
            iceClearAudio = Resources.Load<AudioClip>("Audio/Effect/IceBlock2");
            effectObject.SetActive(false);
            this.index = index;
            this.isPlayerView = isPlayerView;
            this.skillName = skillName;
            // AIwork runs only for the other side's view, and only when the match's AI flag is
            // "A".
            if (isPlayerView == false&& GameData.matchData.aiFlag.Equals("A"))
            {
                StartCoroutine(AIwork());
            }
            yield return null;
        }
    }
    public override void StartSkillEvent(int idx, float skillContinuousTime)
    {
        int skillCnt = GameData.characterInfoData_Player[idx].SkillCnt;

        // Fewer cells free (not taken or picked) than blocks to place, so not every free cell
        // could be found.
        if (System.Array.FindAll(iceBlockCheck, taken => !taken).Length < skillCnt)
            return;

        if (!isPlayerView)
        {
            int commandNumber = 0;
            int number = 0;
            // Each free cell found is marked taken and packed into its own two-digit place: the
            // first in the units, then times 100, 10000 and 1000000. For cells 9 then 14,
            // commandNumber is 9 + 1400 = 1409.
            for (int i = 0; i < skillCnt; i++)
            {
                // Retries random cells until a free one turns up; the check above ensures enough
                // free cells exist.
                while (true)
                {
                    number = Random.Range(0, 20);
                    if (iceBlockCheck[number] == false)
                    {
                        iceBlockCheck[number] = true;
                        switch (i)
                        {
                            case 1:
                                number = number * 100;
                                break;
                            case 2:
                                number = number * 10000;
                                break;
                            case 3:
                                number = number * 1000000;
                                break;
                            default:
                                break;
                        }
                        commandNumber = commandNumber + number;
                        break;
                    }
                }
                Debug.Log(commandNumber);
            }
            // 스킬 버튼을 눌렀을 때
            GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(idx, SKILL_STATE.SKILL_BUTTON_TOUCH, commandNumber))); // 특정 커맨드를 보내준다.                                                         
        }
    }

    public override void ShowSkillEvent(int skillCnt, float skillContinuousTime, int commandData)
    {
        // Splits the command back into skillCnt two-digit cells: 120703 gives 3, 7 and 12, and 305
        // gives 5, 3 and 0. A command of 0 means one block in cell 0.
        int cellBase = 100;
        if (commandData == 0)
        {
            StartCoroutine(CreateIceBlock(commandData, skillContinuousTime ));
        }
        else
        {
            // A skillCnt of 0 or less still creates one block, because the count is checked only
            // after the first CreateIceBlock.
            while(true)
            {
                StartCoroutine(CreateIceBlock(commandData % cellBase, skillContinuousTime));
                commandData = commandData / cellBase;
                if (--skillCnt <= 0)
                    break;
            }
        }

        Direction(isPlayerView); // 연출.
    }

    public override void ProgressEvent(int _commandData)
    {
        Ice_Block iceBlock;
        // A block that already timed out here is gone from the list.
        if (!isPlayerView && activeBlockList.TryGetValue(_commandData, out iceBlock))
        {
            Debug.Log(_commandData);
            iceBlock.IceBlockReset();
        }
    }
    public void Clear(int _commandData)
    {
        SoundManager.Instance.EffectSound(iceClearAudio);
        // Plays the clear sound on the touching side. The cell must be in activeBlockList, since
        // the indexer throws on a missing key.
        activeBlockList[_commandData].IceBlockReset();
    }

    public void ResetEffect(GameObject iceBlockParticle)
    {
        iceBlockParticle.SetActive(false);
        iceBlockParticleList.Push(iceBlockParticle);
    }
    public void ResetObject(GameObject iceBlock, int index)
    {
        iceBlockCheck[index] = false;
        iceBlock.SetActive(false);
        iceBlockList.Push(iceBlock);
        activeBlockList.Remove(index);
    }

    IEnumerator CreateIceBlock(int number, float skillContinuousTime)
    {
        Vector3 pos = new Vector3(startPos.x, startPos.y, -0.2f);
        // number % 5 is the row and number / 5 the column. Cell 12 lands at x = -6.3 + 2 * 4.2 =
        // 2.1 and y = -9.7 + 2 * 3.6 = -2.5.
        pos.y += number % 5 * height;
        pos.x += number / 5 * width;

        GameObject particle = GetIceBlockParticle();
        particle.SetActive(true);
        particle.transform.localPosition = pos;

        // The particle plays for 0.75 s before the block appears in the same place.
        yield return new WaitForSeconds(0.75f);

        GameObject iceBlockObject = GetIceBlock();
        iceBlockObject.SetActive(true);
        iceBlockObject.transform.localPosition = pos;

        Ice_Block ice_Block = iceBlockObject.GetComponent<Ice_Block>();
        ice_Block.SetPosInfo(number);
        // The timer runs on the manager and is stored on the block so that Reset can stop it.
        StartCoroutine(ice_Block.activeTimer = ice_Block.ActiveTime(skillContinuousTime));
        // The cell must not already be active, as Dictionary.Add throws on an existing key.
        // iceBlockIndex is the list AIwork draws from.
        activeBlockList.Add(number, ice_Block);
        iceBlockIndex.Add(number);
    }
    GameObject GetIceBlock()
    {
        if (iceBlockList.Count == 0)
        {
            GameObject iceBlockObject = Instantiate(Resources.Load<GameObject>("Skill/Effect/IceBlock"));
            // A new block is bound to this manager once; pooled blocks keep that binding.
            iceBlockObject.GetComponent<Ice_Block>().SetBlock(this);
            iceBlockObject.transform.SetParent(note_manager.transform.parent);
            return iceBlockObject;
        }
        else
        {
            GameObject iceBlockObject = iceBlockList.Pop();
            iceBlockObject.SetActive(true);
            return iceBlockObject;
        }
    }
    GameObject GetIceBlockParticle()
    {
        if (iceBlockParticleList.Count == 0)
        {
            GameObject iceBlockParticle = Instantiate(Resources.Load<GameObject>("Skill/Effect/IceBlockParticle"));
            // ResetEffect is how particles come back: it hides them and pushes them on the stack
            // that the else branch pops.
            iceBlockParticle.GetComponent<Effect>().effectManager = this;

            iceBlockParticle.transform.SetParent(note_manager.transform.parent);
            return iceBlockParticle;
        }
        else
        {
            GameObject iceBlockParticle = iceBlockParticleList.Pop();
            iceBlockParticle.SetActive(true);
            return iceBlockParticle;
        }
    }
    protected override void Direction(bool isPlayerView)
    {
        effectObject.transform.SetParent(SkillEffect_Manager.Instance.CharacterView);
        // The effect goes in front of the side given by isPlayerView, and DamageAnim plays that
        // same side's damage animation.
        effectObject.transform.localPosition = isPlayerView ?
            SkillEffect_Manager.Instance.playerFrontPosition : SkillEffect_Manager.Instance.enemyFrontPosition;
        effectObject.SetActive(true);
        StartCoroutine(DamageAnim(isPlayerView)); // 맞는 연출 도 Direction
    }
    protected override IEnumerator DamageAnim(bool isPlayerView)
    {
        SoundManager.Instance.EffectSound(Resources.Load<AudioClip>("Audio/Effect/IceBlock"));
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

    /// <summary>
    /// Waits 1 s once blocks exist, then clears random listed cells 0.175 to 0.375 s apart. Cells
    /// no longer active are skipped by TryGetValue, and taken off the list after each pass.
    /// </summary>
    IEnumerator AIwork()
    {
        while (true)
        {
            if (iceBlockIndex.Count >= 1)
            {    
                yield return new WaitForSeconds(1f);
                for(int i=0; i<iceBlockIndex.Count; i++)
                {
                    yield return new WaitForSeconds(Random.Range(0.175f, 0.375f));
                    Ice_Block iceBlock;
                    // Draws a random listed cell rather than cell i, so one pass can hit a cell
                    // twice and miss another.
                    if (activeBlockList.TryGetValue(iceBlockIndex[Random.Range(0, iceBlockIndex.Count)], out iceBlock))
                    {
                        iceBlock.IceBlockReset();
                    }
                }
                iceBlockIndex.RemoveAll(number => !activeBlockList.ContainsKey(number));
            }
            yield return null;
        }
    }
}
