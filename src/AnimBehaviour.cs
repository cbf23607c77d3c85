/*
 * Deactivates the animator's GameObject whenever it exits the state carrying this behaviour.
 */
using UnityEngine;

public class AnimBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
