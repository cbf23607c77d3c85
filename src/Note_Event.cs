using UnityEngine;

/// <summary>
/// What every touchable object on a note field answers to: notes, skill charms and ice blocks.
/// Note_TouchPoint passes touches and trigger hits here, and Note_Manager places, replays and
/// pools the objects through it.
/// </summary>
public interface Note_Event
{
    void BeginTouch(int _idx);
    void EndTouch(int _idx);
    void MoveTouch(float _dx);
    void EndLine(int _idx);
    void EndLineEvent(int idx);
    void Collision();
    NOTE_STATE GetNoteState();

    void NoteSet(NoteClearDelegate _noteClearDelegate, NoteEndLineDelegate _noteEndLineDelegate, bool _isPlayerView);
    void NoteSet();
    void NotePlacement(Vector2 _lineAndRow, Vector2 _otherPos);
    Vector2 GetNoteLineAndRow();
    Vector2[] GetNotePositionInfo();
    Transform GetTransform();

    void NoteClear();
    void NoteReSet();
    void BeginTouchEvent(int idx);
    void EndTouchEvent(int idx);

    void NoteChangeImage(Color _color);
    void NoteResetImage();
}
