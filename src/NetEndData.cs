/*
 * Plain data for a match's end result: the outcome, the level, and the reward and point changes
 * that Result_Popup applies to the user.
 */
using UnityEngine;

public class NetEndData
{
    public enum GAME_RESULT { WIN, LOSE, DRAW, EXIT_WIN, NETWORK_WIN}

    public int level;
    public GAME_RESULT game_result;
    public int magnet_point;
    public int coin;
    public int chest_index;
    public int chest;
    public int map_piece;
    public int revenge_point;
    public string get_card_name;
    public int get_card_cnt;

}
