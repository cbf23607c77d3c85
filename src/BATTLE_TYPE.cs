using UnityEngine;

/// <summary>
/// Battle mode: N rank, S story, R revenge, F friendly. STORY is the same mode as S.
/// </summary>
public enum BATTLE_TYPE
{
    N,
    S,
    R,
    F,
    STORY = S,
}
