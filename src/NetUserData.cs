using System;

/// <summary>
/// Packet for the matching server, filled from the player's data and the current match request.
/// protocol holds the MatchingProtocol name, the form the server answers in.
/// </summary>
[Serializable]
public class NetUserData
{
    public string protocol;
    public string user_id;
    public string user_name;
    public int point;
    public string battle_type;
    public string opponent_id;
    public string is_induce;
    public string card1;
    public string card2;
    public string card3;

    public NetUserData(MatchingProtocol _protocol)
    {
        protocol = _protocol.ToString();
        user_id = UserData.userInfo.UserID ?? string.Empty;
        user_name = UserData.userInfo.UserName ?? string.Empty;
        point = UserData.userInfo.MagnetPoint;
        battle_type = GameData.matchData.battleType ?? string.Empty;
        opponent_id = GameData.matchData.opponentId ?? string.Empty;
        is_induce = GameData.isInduce ?? string.Empty;
        card1 = CardId(0);
        card2 = CardId(1);
        card3 = CardId(2);
    }

    // An empty deck slot is sent as "".
    static string CardId(int slot)
    {
        Character character = GameData.characterInfoData_Player[slot];
        return character == null ? string.Empty : character.CharacterID;
    }
}
