/*
 * Makes a placed amulet act as a touchable note. Amulet_Manager binds it through SetAmulet, which
 * also points its Note_TouchPoint at it, and ShowAni records the amulet's slot and plays the
 * create animation. A touch sends that slot to the other side and asks the manager to clear it.
 * Reset then plays the clear animation and, half a second later, hands the object back to the
 * manager's pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Amulet : MonoBehaviour, Note_Event
{
    public Animator animator;
    /// <summary>
    /// Grid slot from 0 to 19, set by ShowAni; it is both the packet data and the key the manager
    /// tracks this amulet under.
    /// </summary>
    [HideInInspector] public int number;

    Amulet_Manager amulet_Manager;
    public Note_TouchPoint note_TouchPoint;

    public void BeginTouch(int idx)
    {
        // The local copy is cleared right after the SOMEON_ATTACK_TOUCH packet, which carries the
        // manager's index and this slot.
        GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.SKILL, JsonUtility.ToJson(new NetSkillData(amulet_Manager.index, SKILL_STATE.SOMEON_ATTACK_TOUCH, number)));
        amulet_Manager.Clear(number);
    }


    public void SetAmulet(Amulet_Manager _amulet_Manager)
    {
        amulet_Manager = _amulet_Manager;
        note_TouchPoint.note = this;
    }

    public void ShowAni(int _number)
    {
        number = _number;
        animator.CrossFade("create", 0.0f);
    }

    public IEnumerator Reset()
    {
        animator.CrossFade("clear", 0.0f);
        yield return new WaitForSeconds(0.5f);
        amulet_Manager.ResetObject(this.gameObject, number);
    }


    public void EndLine(int _idx) { }

    public void EndTouch(int _idx) { }

    public Vector2 GetNoteLineAndRow()
    {
        return Vector2.zero;
    }

    public void MoveTouch(float _dx) { }

    public void NoteChangeImage(Color _color) { }

    public void NoteClear() { }

    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos) { }

    public void NoteReSet() { }

    public void NoteResetImage() { }

    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView) { }

    public void NoteSet() { }

    public Vector2[] GetNotePositionInfo()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return null;
    }

    public void BeginTouchEvent(int idx) { }

    public void EndTouchEvent(int idx) { }

    public void EndLineEvent(int idx) { }

    public void Collision() { }

    /// <summary>
    /// Always CLEAR, so Note_TouchPoint never plays its NoteTouch animation for an amulet; the
    /// other Note_Event members here do nothing or return zero or null.
    /// </summary>
    public NOTE_STATE GetNoteState()
    {
        return NOTE_STATE.CLEAR;
    }
}
