using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled effect object. Each time it is enabled it plays for its lifetime and then hands itself
/// back to the pool that owns it.
/// </summary>
public class Effect : MonoBehaviour
{
    // Set by the owning pool right after Instantiate; the first lifetime ends long after that.
    [HideInInspector] public EffectManager effectManager;
    // Seconds from enabling until the effect goes back to its pool.
    public float duration = 1.0f;

    protected void OnEnable()
    {
        StartCoroutine(Play());
    }

    /// <summary>
    /// Waits out the lifetime. ResetEffect deactivates the object, which also ends this coroutine.
    /// </summary>
    protected virtual IEnumerator Play()
    {
        yield return new WaitForSeconds(duration);
        effectManager.ResetEffect(gameObject);
    }
}
