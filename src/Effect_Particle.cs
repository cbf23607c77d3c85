using System.Collections;
using UnityEngine;

/// <summary>
/// An effect that lasts as long as its particles: it goes back to its pool once no active
/// ParticleSystem on the object or its children is alive.
/// </summary>
public class Effect_Particle : Effect
{
    protected override IEnumerator Play()
    {
        // One frame first, so particles the caller switches on right after enabling are counted.
        yield return null;
        while (IsAlive(transform))
        {
            yield return null;
        }
        effectManager.ResetEffect(gameObject);
    }

    /// <summary>
    /// Inactive children are skipped, so particles switched off (Effect_NoteTouch.SetParticle) do
    /// not hold the effect.
    /// </summary>
    private bool IsAlive(Transform target)
    {
        if (!target.gameObject.activeSelf)
        {
            return false;
        }

        ParticleSystem particle = target.GetComponent<ParticleSystem>();
        if (particle != null && particle.IsAlive(false))
        {
            return true;
        }

        for (int i = 0; i < target.childCount; i++)
        {
            if (IsAlive(target.GetChild(i)))
            {
                return true;
            }
        }
        return false;
    }
}
