/*
 * On exiting its animator state, calls VaryingNumberDefaultTrans and then
 * VaryingNumberActive(false) on the shared manager.
 */
using UnityEngine;

public class VaryingNumber : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        VaryingNumberText_Manager.Instance.VaryingNumberDefaultTrans();
        VaryingNumberText_Manager.Instance.VaryingNumberActive(false);
    }
}
