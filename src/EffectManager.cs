using UnityEngine;

/// <summary>
/// Owner of a pool of effect objects. An Effect hands itself back here when it has finished.
/// </summary>
public interface EffectManager
{
    void ResetEffect(GameObject effectObject);
}
