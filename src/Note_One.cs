/*
 * A single-tap note that clears on its first touch or collision. On the player's view it sends a
 * CLEAR or ENDLINE message over the battle network and then runs the same local step that the
 * opponent's copy runs when Note_Manager relays that message. NoteClear reports to the manager's
 * clear callback. NoteReSet restores the colours and hands the object to the end-line callback,
 * which returns it to the pool. The callbacks and isPlayerView are set once by NoteSet, when the
 * manager instantiates the object.
 */
using UnityEngine;

public class Note_One : Note, Note_Event
{
    // 노트 피격 판정 영역
    public Note_TouchPoint note_TouchPoint;
    // 노트 이미지 컬러 속성
    public SpriteRenderer noteSprite;
    //노트 외각 컬러 속성
    public SpriteRenderer outlineSprite;
    //노트 센터 컬러 속성
    public SpriteRenderer centerSprite;

    // one 노트의 이벤트 1

    public void BeginTouch(int _idx)
    {
        // 노트 개별 상태 값 CLEAR 됨
        if (note_state == NOTE_STATE.NORMAL)
        {
            // The state is set before sending, so a second begin or a collision on the same note
            // finds it no longer NORMAL and does nothing.
            note_state = NOTE_STATE.CLEAR;

            // On the opponent's view only the state changes here; the visible clear comes when
            // Note_Manager.GetNoteDataFromServer calls NoteClear.
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                NoteClear();
            }
        }
    }

    public void EndLine(int _idx)
    {
        // A cleared note only needs resetting; NoteReSet then passes isClear true, so the manager
        // counts no miss.
        if (note_state == NOTE_STATE.CLEAR)
        {
            NoteReSet();
        }
        else
        {
            // Only the player's view reports a miss; the opponent's copy is reset when the ENDLINE
            // message arrives and is mapped to NoteReSet.
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.ENDLINE, NOTE_TOUCH_STATE.END)));
                NoteReSet();
            }
        }
    }

    // idx 는 스킬 발견시 판단용
    public void EndLineEvent(int idx)
    {
        NoteReSet();
    }

    public void EndTouch(int _idx)
    {
    }

    public void MoveTouch(float _dx)
    {
    }

    //동기화 데이터를 위해, lineAndRow를 변수로 선언
    public Vector2 GetNoteLineAndRow()
    {
        return lineAndRow;
    }

    public void NoteClear()
    {
        note_state = NOTE_STATE.CLEAR;
        noteSprite.color = clearNoteColor;
        outlineSprite.color = outLineClearColor;
        centerSprite.color = outLineClearColor;
        // The single effect position is the note itself; Note_Manager.ClearNote spawns one touch
        // effect per entry.
        noteClearDelegate(this.gameObject, new Vector2[] { this.transform.position },lineAndRow);
    }

    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos)
    {
        lineAndRow = _lineAndRow;
    }

    public void NoteReSet()
    {
        bool isClear = false;
        // 노트 속성 setactive(false) 되기 전에 CLEAR 인지 확인 (이미지 변경하고, 아웃라인 변경해야 함)
        if (note_state == NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.NORMAL;
            isClear = true;
            noteSprite.color = normalColor;
            outlineSprite.color = outLineColor;
            centerSprite.color = outLineColor;
        }

        // This must run last, because the manager's handler deactivates the object and enqueues it
        // by name for reuse.
        noteEndLineDelegate(this.gameObject, isClear, transform.position, lineAndRow);
    }

    public void NoteChangeImage(Color _color)
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            noteSprite.color = clearNoteColor;
        }
    }

    public void NoteResetImage()
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            noteSprite.color = normalColor;
        }
    }

    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView)
    {
        // 생성 시점에 첫 셋팅
        isPlayerView = _isPlayerView;
        // The prefab's starting colour is kept so that NoteReSet and NoteResetImage can restore
        // it.
        normalColor = noteSprite.color;
        noteClearDelegate = _noteClearDelegate;
        noteEndLineDelegate = _noteEndLineDelegate;
        note_TouchPoint.note = this;
    }
    public void NoteSet()
    {

    }

    /// <summary>
    /// With a single entry, Note_Manager.ChangeNote re-places this note with a zero other-position.
    /// </summary>
    public Vector2[] GetNotePositionInfo()
    {
        // 변경될 위치 정보 Call
        return new[] { lineAndRow };
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public void BeginTouchEvent(int idx)
    {
    }

    public void EndTouchEvent(int idx)
    {
    }

    /// <summary>
    /// Unlike BeginTouch, this clears from any state except CLEAR, not only from NORMAL.
    /// </summary>
    public void Collision()
    {
        if (note_state != NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.CLEAR;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                NoteClear();
            }
        }
    }

    public NOTE_STATE GetNoteState()
    {
        return note_state;
    }
}
