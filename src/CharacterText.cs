using System;

/// <summary>
/// One character's localised display name and description.
/// </summary>
[Serializable]
public class CharacterText
{
    public string name;
    public string description;
}
