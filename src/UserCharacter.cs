/*
 * Pairs a character name with a card count; the name is fixed at construction, and only the count
 * can change afterwards.
 */
using UnityEngine;

public class UserCharacter 
{
    /*--------------
     * 캐릭터 이름
     * 캐릭터 있는 카드 수
     * 
     * --------------*/

    string characterName;
    int characterCardCount;

    public UserCharacter(string name, int cardCount)
    {
        characterName = name;
        characterCardCount = cardCount;
    }

    public string CharacterName
    {
        get
        {
            return characterName;
        }
    }

    public int CardCount
    {
        get
        {
            return characterCardCount;
        }
        // Any value is accepted, including negatives, without checks.
        set
        {
            characterCardCount = value;
        }
    }
}
