using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Catalogue of the playable characters loaded at start-up, with the card sprite, skill sprite and
/// model caches keyed by CharacterID and the skill text table.
/// </summary>
public static class CharacterInfoData
{
    public static List<Character> characterInfoDataList = new List<Character>();
    public static Dictionary<string, Sprite> characterCardSpriteDictionary = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> skillSpriteDictionary = new Dictionary<string, Sprite>();
    public static Dictionary<string, GameObject> characterModelDictionary = new Dictionary<string, GameObject>();
    public static SerializableDictionary<string, SkillText> characterSkillDataDictionary = new SerializableDictionary<string, SkillText>();

    /// <summary>
    /// The skill name of the character, or an empty string when no character has that id.
    /// </summary>
    public static string returnCharacterSkillName(string characterId)
    {
        Character character = characterInfoDataList.Find(delegate (Character c)
        {
            return c.CharacterID.Equals(characterId);
        });

        return character == null ? string.Empty : character.SkillName;
    }
}
