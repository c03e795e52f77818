using UnityEngine;

public class StandCover_ToAim : StateMachineBehaviour
{
	// This transition happens when the character goes into cover

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		BaseCharacterController controller = animator.GetComponent<BaseCharacterController>();
		// Animators without a BaseCharacterController skip the root lock.
		if(controller)
		{
			controller.CoverRootLock();
		}
	}
}
