using UnityEngine;

/// <summary>
/// A note goes back to its Note_Manager's pool; when it was not cleared it counts as missed and
/// the miss effect is shown at pos.x.
/// </summary>
public delegate void NoteEndLineDelegate(GameObject note, bool wasCleared, Vector2 pos, Vector2 lineAndRow);
