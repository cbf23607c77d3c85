/*
 * Serializable record of a result code, a cost type and a current value.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializeMatchReqUserModifyResult
{
    public int resultCode;
    public string costType;
    public int currentValue;
}
