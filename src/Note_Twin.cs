/*
 * A twin note with a 0.2 s grace period on release: two ends joined by a drawn line, cleared when
 * both ends are held at once. EndTouch does not drop an end at once but starts WaitTouch, and a
 * new BeginTouch on that end cancels it. A brief lift, or ends pressed up to 0.2 s apart, still
 * counts as held together. Clearing recolours the sprites, link and outlines; NoteReSet restores
 * them, clears the held flags and reports to the end-line delegate. NoteSet must run before any
 * other call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Note_Twin : Note, Note_Event
{
    /// <summary>
    /// Held flag per end, indexed by each touch point's idx; only 0 and 1 get a delayed release in
    /// EndTouch.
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
    Vector3[] linkPos = new Vector3[11];
    Vector3 distance = Vector3.zero;

    public SpriteRenderer leftOutlineSprite;
    public SpriteRenderer leftCenterSprite;
    public SpriteRenderer rightOutlineSprite;
    public SpriteRenderer rightCenterSprite;

    /// <summary>
    /// Counts EndLine calls so the note acts only once both touch points have reached the line.
    /// </summary>
    int endLineCnt = 0;

    /// <summary>
    /// Pending release coroutine per end, kept so a new press or release can stop it.
    /// </summary>
    IEnumerator leftTouch;
    IEnumerator rightTouch;

    /// <summary>
    /// Marks one end as held; the note clears the moment both ends are held, and the player's own
    /// view also sends the clear and shows it.
    /// </summary>
    public void BeginTouch(int _idx)
    {
        isTouchs[_idx] = true;
        // A press again within the grace period keeps the end held: its pending release is dropped.
        IEnumerator release = _idx == 0 ? leftTouch : rightTouch;
        if (release != null) { StopCoroutine(release); }

        if (isTouchs[0] && isTouchs[1])
        {
            if (note_state == NOTE_STATE.NORMAL)
            {
                note_state = NOTE_STATE.CLEAR;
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
        // Indices other than 0 and 1, including -1, change nothing here.
        if (_idx == 0)
        {
            // A repeated release restarts the 0.2 s wait instead of running two waits.
            if (leftTouch != null) { StopCoroutine(leftTouch); }
            leftTouch = WaitTouch(_idx);
            StartCoroutine(leftTouch);
        }
        else if (_idx == 1)
        {
            if (rightTouch != null) { StopCoroutine(rightTouch); }
            rightTouch = WaitTouch(_idx);
            StartCoroutine(rightTouch);
        }
    }

    IEnumerator WaitTouch(int _idx)
    {
        // Say the left end is released at 0 s. A left press at 0.15 s stops this before the flag
        // drops, while one at 0.25 s finds the flag already false and sets it again.
        yield return new WaitForSeconds(0.2f);
        isTouchs[_idx] = false;
    }

    /// <summary>
    /// Runs once both touch points have reached the end line. As with Note_One, a cleared note only
    /// goes back to the pool, and an uncleared one is reported missed from the player's own view; the
    /// opponent's copy waits for the ENDLINE message.
    /// </summary>
    public void EndLine(int _idx)
    {
        if (endLineCnt == 1)
        {
            // The counter resets so the reused note counts afresh next time.
            endLineCnt = 0;
            if (note_state == NOTE_STATE.CLEAR)
            {
                // A cleared note resets on either view without a network message.
                NoteReSet();
            }
            else if (isPlayerView)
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
        NoteReSet();
    }

    public void MoveTouch(float _dx)
    {
    }

    public Vector2 GetNoteLineAndRow() { return lineAndRow; }

    public void NoteClear()
    {
        // Ends take clearNoteColor, and the link turns gray and fades at both tips. Outline and
        // centre sprites take outLineClearColor before the delegate receives the two world
        // positions.
        note_state = NOTE_STATE.CLEAR;
        leftNoteSprite.color = clearNoteColor;
        rightNoteSprite.color = clearNoteColor;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.gray, 0.0f), new GradientColorKey(Color.gray, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
            );
        linkLineRenderer.colorGradient = gradient;

        leftOutlineSprite.color = outLineClearColor;
        leftCenterSprite.color = outLineClearColor;
        rightOutlineSprite.color = outLineClearColor;
        rightCenterSprite.color = outLineClearColor;

        noteClearDelegate(gameObject, new Vector2[] { leftNoteSpriteTransform.position, rightNoteSpriteTransform.position }, lineAndRow);
    }

    public void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos)
    {
        lineAndRow = _lineAndRow;
        rightNoteSpriteTransform.localPosition = _otherPos;
        // The link step is fixed here from the right end's new offset: point i of the 11 is left +
        // i * distance, and point 10 is the right end.
        distance = (rightNoteSpriteTransform.position - leftNoteSpriteTransform.position) / 10.0f;
    }
    public void NoteReSet()
    {
        bool isClear = false;
        // Held flags are cleared on every reset so a reused note does not start with an end
        // already held.
        isTouchs[0] = false;
        isTouchs[1] = false;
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
            // Outlines return to outLineColor only for a cleared note, the one case in which
            // NoteClear changed them.
            leftOutlineSprite.color = outLineColor;
            leftCenterSprite.color = outLineColor;
            rightOutlineSprite.color = outLineColor;
            rightCenterSprite.color = outLineColor;
        }

        noteEndLineDelegate(gameObject, isClear, rightNoteSpriteTransform.position, lineAndRow);
    }

    public void NoteChangeImage(Color _color)
    {
        // Preview colouring only while NORMAL; unlike NoteClear it leaves the outlines alone and
        // keeps the link fully opaque.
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
        // normalColor and defaultLinkColor come from the prefab's current look and are used for
        // later restores.
        normalColor = leftNoteSprite.color;

        left_Note_TouchPoint.note = this;
        right_Note_TouchPoint.note = this;

        defaultLinkColor = linkLineRenderer.startColor;

        AnimationCurve curve = new AnimationCurve();
        for (int i = 0; i < 11; i++)
        {
            // Value 3 * (t - 0.5)^2 + 0.5 at t = 0, 0.1 … 1, giving 1.25 at the tips and 0.5 at
            // the centre.
            curve.AddKey(0.1f * i, Mathf.Pow((i * 0.1f) - 0.5f, 2.0f) * 3.0f + 0.5f);
        }
        linkLineRenderer.widthCurve = curve;
    }

    private void Update()
    {
        // Link points follow the left end's current position each frame, spaced by the step set in
        // NotePlacement.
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
        // The same pair NotePlacement takes: line and row, then the right end's local offset.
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
        // Only the first collision acts; the player's view sends CLEAR and shows the clear, and
        // the opponent's copy only changes state.
        if (note_state != NOTE_STATE.CLEAR)
        {
            note_state = NOTE_STATE.CLEAR;
            if (isPlayerView)
            {
                GameData.battleNetworkManager.Send((int)P2P_PACKET_TYPE.NOTE, JsonUtility.ToJson(new NetNoteData(lineAndRow, NOTE_STATE.CLEAR, NOTE_TOUCH_STATE.END)));
                NoteClear();
            }
        }
    }

    public NOTE_STATE GetNoteState()
    {
        return note_state;
    }
}
