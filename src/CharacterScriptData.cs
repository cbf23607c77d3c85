using UnityEngine;

/// <summary>
/// Localised character texts keyed by CharacterID; a missing id throws like any dictionary.
/// </summary>
public static class CharacterScriptData
{
    public static SerializableDictionary<string, CharacterText> characterScriptDictionary = new SerializableDictionary<string, CharacterText>();
}
