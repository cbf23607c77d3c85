using UnityEngine;

/// <summary>
/// Data asset of localised texts keyed by text key (also used for the story dialogue).
/// </summary>
public class Language_UI : ScriptableObject
{
    public SerializableDictionary<string, string> language = new SerializableDictionary<string, string>();
}
