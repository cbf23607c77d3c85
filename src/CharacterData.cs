using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data asset with one row per character.
/// </summary>
public class CharacterData : ScriptableObject
{
    public List<CharacterDataRow> data = new List<CharacterDataRow>();
}
