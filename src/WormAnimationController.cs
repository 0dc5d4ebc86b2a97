/*
 * Changes the Motion parameter to a different value on each state entry.
 */
using UnityEngine;

public class WormAnimationController : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int motion = animator.GetInteger("Motion");
        // Random.Range excludes its int maximum, so this adds 1 or 2. For example, 2 becomes 0 or
        // 1.
        motion = (motion + Random.Range(1, 3)) % 3;
        animator.SetInteger("Motion", motion);
    }
}
