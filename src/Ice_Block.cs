/*
 * Pooled ice block that covers one of the 20 cells; touching it clears it and tells the opponent
 * which cell. The manager binds it through SetBlock, gives it a cell through SetPosInfo, and
 * starts ActiveTime as activeTimer. Both a touch and a timeout lead to IceBlockReset, which runs
 * one fade-out and then hands the object back to the manager's pool. The note event members are
 * empty and report the block as CLEAR.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Ice_Block : MonoBehaviour,Note_Event
{
    private Ice_Block_Manager ice_Block_Manager;
    public SpriteRenderer spriteRenderer;   
    public Sprite iceImage;
    public Sprite clearImage;
    Collider2D collider2D;
    int activeIndex;

    public Note_TouchPoint note_TouchPoint;

    IEnumerator reset;
    /// <summary>
    /// The running ActiveTime of this use, which the manager starts; stopped when the block goes back
    /// to the pool so it cannot clear the block's next use.
    /// </summary>
    [HideInInspector] public IEnumerator activeTimer;

    public void BeginTouch(int idx)
    {
        // The message carries the manager's slot and this block's cell, and goes out before the
        // local clear.
        GameData.battleNetworkManager.Send((int)PROTOCOL.PROTOCOL_SKILL, JsonUtility.ToJson(new NetSkillData(ice_Block_Manager.index, SKILL_STATE.SOMEON_ATTACK_TOUCH, activeIndex)));
        ice_Block_Manager.Clear(activeIndex);
    }
    public void SetPosInfo(int _activeIndex)
    {
        activeIndex = _activeIndex;
    }
    public IEnumerator ActiveTime(float activeTime)
    {
        yield return new WaitForSeconds(activeTime);
        // A block already returned to the pool is inactive, so a late timer does nothing to its
        // next use.
        if (gameObject.activeSelf)
        {
            IceBlockReset();
        }
    }
    public void SetBlock(Ice_Block_Manager _ice_Block_Manager)
    {
        ice_Block_Manager = _ice_Block_Manager;
        collider2D = gameObject.GetComponent<Collider2D>();

        note_TouchPoint.note = this;
    }
    public void IceBlockReset()
    {
        // reset stays non-null while a fade runs, so a second touch or a timeout during the fade
        // starts no second fade.
        if (reset == null)
        {
            reset = Reset();
            StartCoroutine(reset);
        }
    }
    IEnumerator Reset()
    {
        // The collider is off during the fade so the block can't be touched again. Alpha drops by
        // 0.2 four times, 0.1 s apart, for example from 1 to 0.2 over 0.4 s. Then colour, collider
        // and sprite are restored for the next use.
        collider2D.enabled = false;
        spriteRenderer.sprite = clearImage;
        Color color = spriteRenderer.color;
        

        for (int i=0; i<4; i++)
        {
            color.a -= 0.2f;
            spriteRenderer.color = color;
            yield return new WaitForSeconds(0.1f );
        }
        color.a = 1f;
        spriteRenderer.color = color;
        collider2D.enabled = true;
        spriteRenderer.sprite = iceImage;

        reset = null;
        // The timer was started on the manager, so it has to be stopped on the manager.
        ice_Block_Manager.StopCoroutine(activeTimer);


        // The manager frees the cell flag, hides the object, pushes it back on its stack and drops
        // it from the active list.
        ice_Block_Manager.ResetObject(gameObject, activeIndex);
    }
    public void NoteClear()
    {
        
    }

    #region NoteEvent
    public void EndLine(int _idx) { }
    public void EndTouch(int _idx) { }
    public Vector2 GetNoteLineAndRow() { return Vector2.zero; }
    public void MoveTouch(float _dx) { }
    public void NoteChangeImage(Color _color) { }
    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos) { }
    public void NoteReSet() { }
    public void NoteResetImage() { }
    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView) { } 
    public void NoteSet() { }
    public Vector2[] GetNotePositionInfo() { return null; }
    public Transform GetTransform() { return null; }
    #endregion
    public void BeginTouchEvent(int idx)
    {
    }

    public void EndTouchEvent(int idx)
    {
    }

    public void EndLineEvent(int idx)
    {
    }

    public void Collision()
    {
    }

    public NOTE_STATE GetNoteState()
    {
        return NOTE_STATE.CLEAR;
    }
}
