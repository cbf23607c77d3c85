/*
 * Carries one note's grid position, as a Vector2 of line and row, along with its state and touch
 * state.
 */
using UnityEngine;

public class NetNoteData
{
    public Vector2 lineAndRow;
    public NOTE_STATE noteState;
    public NOTE_TOUCH_STATE noteTouchState;

    public NetNoteData()
    {

    }

    public NetNoteData(Vector2 _lineAndRow, NOTE_STATE _noteState, NOTE_TOUCH_STATE _noteTouchState)
    {
        lineAndRow = _lineAndRow;
        noteState = _noteState;
        noteTouchState = _noteTouchState;
    }
}
