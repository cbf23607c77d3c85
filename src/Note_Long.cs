using UnityEngine;

/// <summary>
/// Hold note: a head and a tail joined by a body line. A touch that begins on the head clears the
/// note when it is still held once the tail has come down to where the touch began, or when it is
/// let go after that. Letting go earlier breaks the hold; the head can be touched again.
/// </summary>
public class Note_Long : Note, Note_Event
{
    // idx 0 is the head, idx 1 the tail.
    public Note_TouchPoint head_Note_TouchPoint;
    public Note_TouchPoint tail_Note_TouchPoint;
    public Transform headNoteSpriteTransform;
    public Transform tailNoteSpriteTransform;
    private SpriteRenderer headNoteSprite;
    private SpriteRenderer tailNoteSprite;

    public LineRenderer bodyLineRenderer;
    // Body colour while the head is held.
    public Color holdBodyColor = Color.white;
    Color defaultBodyColor;
    Vector3[] bodyPos = new Vector3[2];

    bool isHolding = false;
    // World y of the head when the hold began; the hold is complete once the tail is down there.
    float holdEndY;
    int endLineCnt = 0;

    /// <summary>
    /// Only the head starts a hold. The opponent is told so that its copy shows the hold.
    /// </summary>
    public void BeginTouch(int _idx)
    {
        if (_idx != 0 || isHolding || note_state != NOTE_STATE.NORMAL)
        {
            return;
        }

        isHolding = true;
        holdEndY = headNoteSpriteTransform.position.y;
        SetBodyColor(holdBodyColor);
        if (isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.NORMAL, NOTE_TOUCH_STATE.BEGIN)).ToString());
        }
    }

    /// <summary>
    /// Letting go of the head clears the note if the tail has already come down far enough;
    /// otherwise the hold is broken.
    /// </summary>
    public void EndTouch(int _idx)
    {
        if (_idx != 0 || !isHolding)
        {
            return;
        }

        if (IsHoldDone())
        {
            HoldClear();
            return;
        }

        isHolding = false;
        SetBodyColor(defaultBodyColor);
        if (isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.NORMAL, NOTE_TOUCH_STATE.END)).ToString());
        }
    }

    /// <summary>
    /// A drag keeps the hold; it completes it as soon as the tail is down far enough.
    /// </summary>
    public void MoveTouch(float _dx)
    {
        if (isHolding && IsHoldDone())
        {
            HoldClear();
        }
    }

    bool IsHoldDone()
    {
        return tailNoteSpriteTransform.position.y <= holdEndY;
    }

    /// <summary>
    /// Same order as Note_One: the state is set first, and only the player's own view reports the
    /// clear and shows it. The opponent's copy waits for the CLEAR message.
    /// </summary>
    void HoldClear()
    {
        isHolding = false;
        if (note_state == NOTE_STATE.NORMAL)
        {
            note_state = NOTE_STATE.CLEAR;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)).ToString());
                NoteClear();
            }
        }
    }

    /// <summary>
    /// Each end calls this when it hits the end line; the second call is the tail, which ends the
    /// note. An uncleared note is reported missed from the player's own view; the opponent's copy
    /// waits for the ENDLINE message.
    /// </summary>
    public void EndLine(int _idx)
    {
        if (endLineCnt == 0)
        {
            endLineCnt++;
            return;
        }

        if (note_state == NOTE_STATE.CLEAR)
        {
            NoteReSet();
        }
        else if (isPlayerView)
        {
            GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.ENDLINE, NOTE_TOUCH_STATE.END)).ToString());
            NoteReSet();
        }
    }

    public void EndLineEvent(int idx)
    {
        NoteReSet();
    }

    public Vector2 GetNoteLineAndRow() { return lineAndRow; }

    public void NoteClear()
    {
        note_state = NOTE_STATE.CLEAR;
        isHolding = false;
        headNoteSprite.color = clearNoteColor;
        tailNoteSprite.color = clearNoteColor;
        SetBodyColor(Color.gray);

        // The touch effect shows where the hold ended.
        noteClearDelegate(gameObject, new Vector2[] { tailNoteSpriteTransform.position }, lineAndRow);
    }

    /// <summary>
    /// The head stays at the note origin and the tail is placed relative to it.
    /// </summary>
    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos)
    {
        lineAndRow = _lineAndRow;
        tailNoteSpriteTransform.localPosition = _otherPos;
    }

    /// <summary>
    /// Puts the note back to untouched and hands it to the pool; wasCleared tells the delegate
    /// whether it still has to be counted as missed.
    /// </summary>
    public void NoteReSet()
    {
        bool isClear = note_state == NOTE_STATE.CLEAR;
        note_state = NOTE_STATE.NORMAL;
        NoteSet();
        headNoteSprite.color = normalColor;
        tailNoteSprite.color = normalColor;
        SetBodyColor(defaultBodyColor);

        noteEndLineDelegate(gameObject, isClear, transform.position, lineAndRow);
    }

    public void NoteChangeImage(Color _color)
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            headNoteSprite.color = clearNoteColor;
            tailNoteSprite.color = clearNoteColor;
        }
    }

    public void NoteResetImage()
    {
        if (note_state == NOTE_STATE.NORMAL)
        {
            headNoteSprite.color = normalColor;
            tailNoteSprite.color = normalColor;
        }
    }

    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView)
    {
        isPlayerView = _isPlayerView;

        noteClearDelegate = _noteClearDelegate;
        noteEndLineDelegate = _noteEndLineDelegate;

        headNoteSprite = headNoteSpriteTransform.GetComponent<SpriteRenderer>();
        tailNoteSprite = tailNoteSpriteTransform.GetComponent<SpriteRenderer>();
        normalColor = headNoteSprite.color;
        defaultBodyColor = bodyLineRenderer.startColor;

        head_Note_TouchPoint.note = this;
        tail_Note_TouchPoint.note = this;
    }

    /// <summary>
    /// Clears the hold and the end-line count so a reused note starts untouched.
    /// </summary>
    public void NoteSet()
    {
        isHolding = false;
        endLineCnt = 0;
    }

    private void Update()
    {
        bodyPos[0] = headNoteSpriteTransform.position;
        bodyPos[1] = tailNoteSpriteTransform.position;
        bodyLineRenderer.SetPositions(bodyPos);

        if (isHolding && IsHoldDone())
        {
            HoldClear();
        }
    }

    void SetBodyColor(Color _color)
    {
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(_color, 0.0f), new GradientColorKey(_color, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
            );
        bodyLineRenderer.colorGradient = gradient;
    }

    /// <summary>
    /// Returns the line and row plus the tail's local offset, the pair NotePlacement takes.
    /// </summary>
    public Vector2[] GetNotePositionInfo()
    {
        return new Vector2[] { lineAndRow, tailNoteSpriteTransform.localPosition };
    }

    public Transform GetTransform() { return transform; }

    /// <summary>
    /// Replays the opponent's hold on its copy of the note. The player's own view already shows
    /// its hold, so the echo of its own message is ignored.
    /// </summary>
    public void BeginTouchEvent(int idx)
    {
        if (!isPlayerView && note_state == NOTE_STATE.NORMAL)
        {
            SetBodyColor(holdBodyColor);
        }
    }

    public void EndTouchEvent(int idx)
    {
        if (!isPlayerView && note_state == NOTE_STATE.NORMAL)
        {
            SetBodyColor(defaultBodyColor);
        }
    }

    public void Collision()
    {
        if (note_state != NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.CLEAR;
            isHolding = false;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)).ToString());
                NoteClear();
            }
        }
    }

    public NOTE_STATE GetNoteState()
    {
        return note_state;
    }
}
