using UnityEngine;

/// <summary>
/// Battle context handed from the lobby and matching to the game scene: the battle server link,
/// both players and their three-slot decks, the battle mode and the last matching result.
/// </summary>
public static class GameData
{
    public static NetworkManager battleNetworkManager;

    public static UserInfo UserInfo_Player;
    public static UserInfo UserInfo_Enemy;

    public static BATTLE_TYPE battleType;
    public static Character[] characterInfoData_Player = new Character[3];
    public static Character[] characterInfoData_Enemy = new Character[3];

    public static MatchData matchData = new MatchData();
    public static OpponentData opponentData = new OpponentData();

    /// <summary>
    /// HP lost per missed note; both sides start at 300 HP, so 30 misses end a battle.
    /// </summary>
    public static int noteDamage = 10;

    public static ScreenRatio screenRatio;

    /// <summary>
    /// Set by the network layer once its connection handshake is done.
    /// </summary>
    public static bool isSSL;

    /// <summary>
    /// "true" once the user accepted the matching server's offer of a computer opponent.
    /// </summary>
    public static string isInduce = "false";
}
