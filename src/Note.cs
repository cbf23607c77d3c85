/*
 * Holds per-note data that other components read and set: the two callbacks, the grid position,
 * the touch state, a view flag and color settings.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [HideInInspector] public NoteClearDelegate noteClearDelegate = null;
    [HideInInspector] public NoteEndLineDelegate noteEndLineDelegate = null;

	[HideInInspector] public Vector2 lineAndRow;    //노트가 배치되어있는 라인, 열 

	[HideInInspector] public Color normalColor;

	[HideInInspector] public NOTE_STATE note_state;
	[HideInInspector] public bool isPlayerView =true;

	[HideInInspector] public Color clearNoteColor = new Color(0.5f, 0.5f, 0.5f, 0.6f);
	[HideInInspector] public Color outLineColor = new Color(1f, 1f, 1f, 1f);
	[HideInInspector] public Color outLineClearColor = new Color(1f, 1f, 1f, 0.5f);
}
