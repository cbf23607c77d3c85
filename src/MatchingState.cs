using UnityEngine;

/// <summary>
/// Client-side state of the matching link.
/// </summary>
public enum MatchingState
{
    DISCONNECTED,
    CONNECT,
    START,
    MATCHING,
    MATCHED,
    OTHERDISCONNECT,
}
