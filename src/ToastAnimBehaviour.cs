/*
 * Disables the toast popup whenever the animator leaves the state this behaviour is attached to.
 */
using UnityEngine;

public class ToastAnimBehaviour : StateMachineBehaviour {

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ToastPopup.Instance.ToastPopupDisable();
    }

}
