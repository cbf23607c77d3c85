using UnityEngine;

/// <summary>
/// Data asset of localised character texts keyed by CharacterID.
/// </summary>
public class Language_Character : ScriptableObject
{
    public SerializableDictionary<string, CharacterText> data = new SerializableDictionary<string, CharacterText>();
}
