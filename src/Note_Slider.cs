/*
 * A swipe note that clears when the horizontal drag passed to MoveTouch goes past clearPoint in
 * its arrow direction. Touch begin is ignored, so a tap alone never clears it. Otherwise it
 * follows the single-tap note's path. The player's view sends the new state over the battle
 * network, and NoteClear reports to the manager's clear callback. NoteReSet restores the note,
 * arrow, outline and centre colours before the end-line callback returns the object to the pool.
 */
using UnityEngine;

public class Note_Slider : Note, Note_Event
{
    // 노트 피격 판정 영역
    public Note_TouchPoint note_TouchPoint;
    // 노트 이미지
    public SpriteRenderer noteSprite;
    /// <summary>
    /// This is read from the first arrow in NoteSet and restores both arrows on reset.
    /// </summary>
    private Color defaultArrowColor;
    //노트 외각 컬러 속성
    public SpriteRenderer outlineSprite;
    //노트 센터 컬러 속성
    public SpriteRenderer centerSprite;


    // slider 노트 이벤트 전용 변수
    public bool isLeft = true;
    // clear 상태에 따라 arrow 이미지 변경
    public SpriteRenderer[] arrowSprite = new SpriteRenderer[2];
    // 슬라이드 클리어 판정 거리
    private float clearPoint = 11;

    public void BeginTouch(int _idx)
    {
        // 리스너만 설정해 놓고 슬라이더에서는 사용하지 않음
    }

    public void EndLine(int _idx)
    {
        // No CLEAR check comes first, so on the player's view even a cleared slider sends ENDLINE;
        // NoteReSet then reports isClear true, so no miss is counted. On the opponent's view
        // nothing happens here.
        if (isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.ENDLINE, NOTE_TOUCH_STATE.END)));
            NoteReSet();
        }
    }

    public void EndLineEvent(int idx)
    {
        // Resets without sending any message, on either view.
        NoteReSet();
    }

    public void EndTouch(int _idx)
    {
        
    }

    public void MoveTouch(float _dx)
    {
        // 노트 개별 상태 값 CLEAR 됨
        if (note_state == NOTE_STATE.NORMAL)
        {
            if (isLeft)
            {
                // Example: with isLeft, a drag of -12 clears because -12 < -11, but exactly -11
                // does not, since the bound is strict.
                if (_dx < clearPoint * -1)
                {
                    // The state is set first, so later move events in the same drag find CLEAR and
                    // are skipped.
                    note_state = NOTE_STATE.CLEAR;

                    if (isPlayerView)
                    {
                        GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                        NoteClear();
                    }
                }
            }
            else
            {
                // A right slider needs more than 11, so 11.5 clears and 11 does not.
                if (_dx > clearPoint)
                {
                    note_state = NOTE_STATE.CLEAR;

                    if (isPlayerView)
                    {
                        GameData.battleNetworkManager.Send((int)NOTE_BATTLE_STATE.NOTECLEAR, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                        NoteClear();
                    }
                }
            }
        }
    }

    public Vector2 GetNoteLineAndRow()
    {
        return lineAndRow;
    }

    public void NoteClear()
    {
        note_state = NOTE_STATE.CLEAR;
        noteSprite.color = clearNoteColor;
        arrowSprite[0].color = clearNoteColor;
        arrowSprite[1].color = clearNoteColor;

        // Here the callback runs before the outline and centre change colour; the manager counts
        // the clear, plays the combo sound and spawns one touch effect.
        noteClearDelegate(this.gameObject, new Vector2[] { this.transform.position }, lineAndRow);
        outlineSprite.color = outLineClearColor;
        centerSprite.color = outLineClearColor;
    }

    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos)
    {
        lineAndRow = _lineAndRow;
    }

    // 노트 상태 초기화 후 풀로 반환
    public void NoteReSet()
    {
        bool isClear = false;
        // 노트 속성 setactive(false) 되기 전에 CLEAR 인지 확인 (이미지 변경하고, 아웃라인 변경해야 함)
        if (note_state == NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.NORMAL;
            isClear = true;

            noteSprite.color = normalColor;
            arrowSprite[0].color = defaultArrowColor;
            arrowSprite[1].color = defaultArrowColor;
            outlineSprite.color = outLineColor;
            centerSprite.color = outLineColor;
        }

        // The object is handed back last, after all colours, including the arrows, are restored
        // for reuse.
        noteEndLineDelegate(this.gameObject, isClear, transform.position, lineAndRow);
    }

    // 클리어 되지 않은 노트의 이미지를 클리어 컬러로 변경
    public void NoteChangeImage(Color _color)
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            // A cleared slider is left untouched, since it already shows the clear colour.
            noteSprite.color = clearNoteColor;
            arrowSprite[0].color = clearNoteColor;
            arrowSprite[1].color = clearNoteColor;
        }
    }

    public void NoteResetImage()
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            noteSprite.color = normalColor;
            arrowSprite[0].color = defaultArrowColor;
            arrowSprite[1].color = defaultArrowColor;
        }
    }

    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView)
    {
        // 생성 시점에 첫 셋팅
        isPlayerView = _isPlayerView;
        normalColor = noteSprite.color;
        noteClearDelegate = _noteClearDelegate;
        noteEndLineDelegate = _noteEndLineDelegate;
        note_TouchPoint.note = this;
        // This is read at instantiation, before any clear colour is applied, so the prefab's arrow
        // colour is what reset restores.
        defaultArrowColor = arrowSprite[0].color;
    }

    public void NoteSet()
    {
    }

    /// <summary>
    /// One entry means a mirror swap re-places the slider with a zero other-position.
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
    /// A collision clears the slider whatever its arrow direction, from any state except CLEAR.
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
