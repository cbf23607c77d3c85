using UnityEngine;

/// <summary>
/// State of one note (sent as a number inside note packets).
/// </summary>
public enum NOTE_STATE
{
    NORMAL,
    CLEAR,
    ENDLINE,
    NO_TOUCH,
    WAIT,
}
