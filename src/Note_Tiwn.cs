/*
 * A twin note with two ends, each with its own Note_TouchPoint, joined by a line drawn through 11
 * points. NoteSet must run first to bind the delegates, sprites and touch points; NotePlacement
 * then sets the note's line and row and the right end's offset. The note clears when both ends are
 * held at once. It reports to the end-line delegate after both ends reach the end line, and Update
 * redraws the link every frame.
 */
using UnityEngine;

public class Note_Tiwn : Note, Note_Event
{
    /// <summary>
    /// Held flag per end, indexed by each touch point's idx.
    /// </summary>
    bool[] isTouchs = new bool[2];
    public Note_TouchPoint left_Note_TouchPoint;
    public Note_TouchPoint right_Note_TouchPoint;
    public Transform leftNoteSpriteTransform;
    public Transform rightNoteSpriteTransform;
    private SpriteRenderer leftNoteSprite;
    private SpriteRenderer rightNoteSprite;

    public LineRenderer linkLineRenderer;
    Color defaultLinkColor;
    /// <summary>
    /// Eleven points give ten equal steps of distance from the left end to the right.
    /// </summary>
    Vector3[] linkPos = new Vector3[11];
    Vector3 distance = Vector3.zero;

    /// <summary>
    /// Counts EndLine calls, one per touch point, so the note acts on the second.
    /// </summary>
    int endLineCnt = 0;


    public void BeginTouch(int _idx)
    {
        isTouchs[_idx] = true;

        if (isTouchs[0] && isTouchs[1])
        {
            if (note_state == NOTE_STATE.NORMAL)
            {
                note_state = NOTE_STATE.CLEAR;
                // Only the local player's side reports the clear and shows it, so the opponent's
                // mirrored copy never echoes it back.
                if (isPlayerView)
                {
                    GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                    NoteClear();
                }
            }
        }
    }
    public void EndTouch(int _idx)
    {
        // -1 releases both ends at once; any other value releases only that end, with no delay.
        if (_idx == -1)
        {
            isTouchs[0] = false;
            isTouchs[1] = false;
        }
        else
        {
            isTouchs[_idx] = false;
        }
    }
    public void EndLine(int _idx)
    {
        // On the second call the counter resets for reuse. The player's view then sends ENDLINE
        // and resets whether or not the note was cleared; the opponent's copy does nothing here.
        if (endLineCnt == 1)
        {
            endLineCnt = 0;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.ENDLINE, NOTE_TOUCH_STATE.END)));

                NoteReSet();
            }
        }
        else
        {
            endLineCnt++;
        }
    }

    public void EndLineEvent(int idx)
    {
        // Resets directly, without the two-call count in EndLine.
        NoteReSet();
    }

    public void MoveTouch(float _dx)
    {
    }

    public Vector2 GetNoteLineAndRow() { return lineAndRow; }

    public void NoteClear()
    {
        note_state = NOTE_STATE.CLEAR;
        // Both ends take clearNoteColor, and the link turns gray, transparent at its ends and
        // opaque at the middle; the delegate gets both ends' world positions.
        leftNoteSprite.color = clearNoteColor;
        rightNoteSprite.color = clearNoteColor;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.gray, 0.0f), new GradientColorKey(Color.gray, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
            );
        linkLineRenderer.colorGradient = gradient;
        noteClearDelegate(gameObject, new Vector2[] { leftNoteSpriteTransform.position, rightNoteSpriteTransform.position }, lineAndRow);
    }

    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos)
    {
        lineAndRow = _lineAndRow;
        rightNoteSpriteTransform.localPosition = _otherPos;
        // Right minus left over ten: point i of the link is left + i * distance, so point 10 is
        // the right end. The step is fixed here, so the line keeps this spacing as the note moves.
        distance = (rightNoteSpriteTransform.position - leftNoteSpriteTransform.position) / 10.0f;
    }
    /// <summary>
    /// isClear tells the delegate whether the note was cleared before the reset. The clear look is
    /// undone only for cleared notes.
    /// </summary>
    public void NoteReSet()
    {
        bool isClear = false;
        if (note_state == NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.NORMAL;
            isClear = true;
            leftNoteSprite.color = normalColor;
            rightNoteSprite.color = normalColor;
            Gradient gradient = new Gradient();
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(defaultLinkColor, 0.0f), new GradientColorKey(defaultLinkColor, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
                );
            linkLineRenderer.colorGradient = gradient;
        }

        // Called on every reset; isClear is false when the note was never cleared.
        noteEndLineDelegate(gameObject, isClear, rightNoteSpriteTransform.position, lineAndRow);
    }

    public void NoteChangeImage(Color _color)
    {
        // Preview colouring applies only while NORMAL, with clearNoteColor and a solid gray link;
        // a cleared note keeps its clear look.
        if (note_state == NOTE_STATE.NORMAL)
        {
            leftNoteSprite.color = clearNoteColor;
            rightNoteSprite.color = clearNoteColor;
            Gradient gradient = new Gradient();
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(Color.gray, 0.0f), new GradientColorKey(Color.gray, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
                );
            linkLineRenderer.colorGradient = gradient;
        }
    }
    public void NoteResetImage()
    {
        // Restores the normal sprite colour and the link colour saved in NoteSet, again only while
        // NORMAL.
        if (note_state == NOTE_STATE.NORMAL)
        {
            leftNoteSprite.color = normalColor;
            rightNoteSprite.color = normalColor;
            Gradient gradient = new Gradient();
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(defaultLinkColor, 0.0f), new GradientColorKey(defaultLinkColor, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
                );
            linkLineRenderer.colorGradient = gradient;
        }
    }
    public void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView)
    {
        isPlayerView = _isPlayerView;

        noteClearDelegate = _noteClearDelegate;
        noteEndLineDelegate = _noteEndLineDelegate;

        leftNoteSprite = leftNoteSpriteTransform.GetComponent<SpriteRenderer>();
        rightNoteSprite = rightNoteSpriteTransform.GetComponent<SpriteRenderer>();
        // normalColor and defaultLinkColor are read from the prefab's current look, so later
        // resets restore exactly that.
        normalColor = leftNoteSprite.color;

        left_Note_TouchPoint.note = this;
        right_Note_TouchPoint.note = this;

        defaultLinkColor = linkLineRenderer.startColor;

        AnimationCurve curve = new AnimationCurve();
        for (int i = 0; i < 11; i++)
        {
            // Key i sits at t = 0.1 * i with value 3 * (t - 0.5)^2 + 0.5. That gives 1.25 at both
            // ends and 0.5 at the middle, so the link narrows toward its centre.
            curve.AddKey(0.1f * i, Mathf.Pow((i * 0.1f) - 0.5f, 2.0f) * 3.0f + 0.5f);
        }
        linkLineRenderer.widthCurve = curve;
    }

    private void Update()
    {
        // Rebuilt from the left end's current world position every frame, so the link follows the
        // note as it moves.
        Vector3 start = leftNoteSpriteTransform.position;
        for (int i = 0; i < linkPos.Length; i++)
        {
            linkPos[i] = i * distance + start;
        }

        linkLineRenderer.SetPositions(linkPos);
    }

    public void NoteSet()
    {
    }

    public Vector2[] GetNotePositionInfo()
    {
        // Returns the line and row and the right end's local offset, the same pair NotePlacement
        // takes.
        Vector2[] result = new Vector2[2];

        result[0] = lineAndRow;
        result[1] = rightNoteSpriteTransform.localPosition;

        return result;
    }

    public Transform GetTransform() { return this.transform; }

    public void BeginTouchEvent(int idx)
    {
    }

    public void EndTouchEvent(int idx)
    {
    }

    public void Collision()
    {
        // Marks the note CLEAR without running NoteClear, so colours and the clear delegate are
        // left as they are; only the player's view sends CLEAR, and a second collision does
        // nothing.
        if (note_state != NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.CLEAR;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
            }
        }
    }

    public NOTE_STATE GetNoteState()
    {
        return note_state;
    }
}
