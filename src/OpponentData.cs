using UnityEngine;

/// <summary>
/// The last opponent, kept for a revenge match; empty when there is none.
/// </summary>
public class OpponentData
{
    public string user_id = string.Empty;
    public string user_name = string.Empty;
}
