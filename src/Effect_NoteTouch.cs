/*
 * A touch effect that shows a growing number of its three child particle objects.
 */
using UnityEngine;

public class Effect_NoteTouch : Effect_Particle
{
    public GameObject[] particles;

    /// <summary>
    /// States 1 to 4 turn on zero to three particles in order (state 3 enables the first two), and
    /// any other value leaves them as they are. The particles array needs at least three entries.
    /// </summary>
    public void SetParticle(int state)
    {
        switch (state)
        {
            case 1:
                particles[0].SetActive(false);
                particles[1].SetActive(false);
                particles[2].SetActive(false);
                break;
            case 2:
                particles[0].SetActive(true);
                particles[1].SetActive(false);
                particles[2].SetActive(false);
                break;
            case 3:
                particles[0].SetActive(true);
                particles[1].SetActive(true);
                particles[2].SetActive(false);
                break;
            case 4:
                particles[0].SetActive(true);
                particles[1].SetActive(true);
                particles[2].SetActive(true);
                break;
            default:
                break;
        }
    }
}
