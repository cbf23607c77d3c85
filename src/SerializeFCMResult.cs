/*
 * Serializable holder for a result code, success flag and message.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializeFCMResult
{
	public int resultCode;
	public bool result;
	public string message; 
}
