/*
 * Pairs a note count with an integer HP value.
 */
using UnityEngine;

public class NetHpData
{
    public int hp;
    public int noteCnt;

    public NetHpData(int noteCnt,int hp)
    {
        this.hp = hp;
        this.noteCnt = noteCnt;
    }
}
