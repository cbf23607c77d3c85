/*
 * Skill with no behaviour of its own; its ResetEffect ignores the object passed in.
 */
using UnityEngine;

public class Empty_Manager : Skill, EffectManager
{
    public void ResetEffect(GameObject effectObject) { }
}
