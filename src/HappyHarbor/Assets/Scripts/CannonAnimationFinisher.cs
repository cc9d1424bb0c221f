using UnityEngine;

public class CannonAnimationFinisher : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isShooting", false); // Sets the animator's boolean to false when the shooting animation finishes
    }
}
