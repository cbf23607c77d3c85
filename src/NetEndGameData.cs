/*
 * Holds a player's end-of-game note count with either a single HP value or a two-element HP check
 * array. The string constructor fills the pair from JSON using LitJson.
 */
using System;
using LitJson;
using UnityEngine;

public class NetEndGameData
{
    public int noteCnt;
    public float hp;
    public float[] hpCheck;

    public NetEndGameData(int _noteCnt, float hp)
    {
        noteCnt = _noteCnt;
        this.hp = hp;
    }

    /// <summary>
    /// 클라이언트로부터 받은 endData 처리
    /// </summary>
    /// <param name="_data"></param>
    public NetEndGameData(string _data)
    {
        JsonData jsonData = JsonMapper.ToObject(_data);

        // Values are converted from their string form, and only noteCnt and the first two hpCheck
        // entries are read; hp stays 0.
        noteCnt = Convert.ToInt32(jsonData["noteCnt"].ToString());
        hpCheck = new float[2];
        hpCheck[0] = Convert.ToSingle(jsonData["hpCheck"][0].ToString());
        hpCheck[1] = Convert.ToSingle(jsonData["hpCheck"][1].ToString());
    }

    public NetEndGameData(int _noteCnt, float[] _hpCheck)
    {
        noteCnt = _noteCnt;
        hpCheck = _hpCheck;
    }

}
