using UnityEngine;

/// <summary>
/// Matching server message kinds; the names are the "protocol" strings on the wire.
/// </summary>
public enum MatchingProtocol
{
    CONNECT,
    DATA,
    REDAY,
    LIFE,
    NOTFOUND,
}
