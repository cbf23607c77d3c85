using UnityEngine;

/// <summary>
/// Touch phase carried in a note packet.
/// </summary>
public enum NOTE_TOUCH_STATE
{
    BEGIN,
    END,
}
