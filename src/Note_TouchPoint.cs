/*
 * Relays touches on one end of a note to its Note_Event, tagged with this point's idx. It also
 * turns 2D trigger hits into EndLine for colliders tagged "EndLine" and into Collision for
 * anything not tagged "Note_TouchPoint"; CollisionShield forces that collision directly.
 */
using UnityEngine;

public class Note_TouchPoint : MonoBehaviour
{
    public Note_Event note;
    public int idx;
    public Animator noteTouchAni;

    public void BeginTouch()
    {
        // The touch animation plays only when an animator is set and the note is still NORMAL.
        if (noteTouchAni != null)
        {
            if (note.GetNoteState() == NOTE_STATE.NORMAL)
            {
                noteTouchAni.CrossFade("NoteTouch", 0.0f);
            }
        }

        note.BeginTouch(idx);
    }
    public void MoveTouch(float _dx)
    {
        note.MoveTouch(_dx);
    }
    public void EndTouch()
    {
        note.EndTouch(idx);
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EndLine"))
        {
            note.EndLine(idx);
        }
        else if (!collision.CompareTag("Note_TouchPoint"))
        {
            note.Collision();
        }
    }
    public void CollisionShield()
    {
        note.Collision();
    }
}
