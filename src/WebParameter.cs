using UnityEngine;

/// <summary>
/// One key/value pair of a web request.
/// </summary>
public class WebParameter
{
    public string key;
    public string value;
}
