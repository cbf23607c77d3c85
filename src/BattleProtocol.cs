using UnityEngine;

// Battle server message ids. The server relays a note, skill or emoticon message to both players
// with the id it was sent with, so every name of one message has the same value. The client also
// sends the literals 1 (stage/map announce), 2 (ready), 5 (HP and remaining notes) and 8 (forfeit).

/// <summary>
/// Ids received from the battle server (PROTOCOL_SKILL is also sent).
/// </summary>
public enum PROTOCOL
{
    USER_DATA = 3,
    START = 4,
    NOTE_DATA = 10,
    NOTE_SKILL = 11,
    PROTOCOL_SKILL = 11,
    GAME_END = 6,
    EMOTICON = 12,
}

/// <summary>
/// Ids sent for twin-note events and for some skills.
/// </summary>
public enum P2P_PACKET_TYPE
{
    NOTE = 10,
    SKILL = 11,
}

/// <summary>
/// Ids sent for some skills and for emoticons.
/// </summary>
public enum BATTLE_PROTOCOL
{
    SKILL = 11,
    EMOTICON = 12,
}

/// <summary>
/// Id sent for a note clear or end-line event.
/// </summary>
public enum NOTE_BATTLE_STATE
{
    NOTECLEAR = 10,
}
