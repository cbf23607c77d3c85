using UnityEngine;

/// <summary>
/// The matching request and its result: the battle mode letter sent to the matching server, the
/// requested opponent (the stage index in story mode), and the battle id and AI flag ("A" = computer
/// opponent) the server answers with.
/// </summary>
public class MatchData
{
    public string battleType = string.Empty;
    public string opponentId = string.Empty;
    public string battleID = string.Empty;
    public string aiFlag = string.Empty;
}
