using UnityEngine;

/// <summary>
/// One key/value pair of a web request; the game only makes an empty list of them.
/// </summary>
public class WebParameter
{
}
