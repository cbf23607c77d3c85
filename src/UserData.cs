/*
 * Static fields hold player state that any code can reach: story progress, a UserInfo, owned
 * characters and chests, and three entered character names.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UserData
{
    public static int storyIndex = 0;
    public static StoryType storyType; 
    public static UserInfo userInfo = new UserInfo();
    public static List<UserCharacter> userCharacterList = new List<UserCharacter>();
    public static string[] userEnterCharacterNameArray = new string[3];
    public static List<UserGetChestBox> userGetChestBoxList = new List<UserGetChestBox>();
}
