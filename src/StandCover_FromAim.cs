using UnityEngine;

public class StandCover_FromAim : StateMachineBehaviour
{
	// This transition happens when the character stops taking cover

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		BaseCharacterController controller = animator.GetComponent<BaseCharacterController>();
		// Animators without a BaseCharacterController skip the root release.
		if(controller)
		{
			controller.CoverRootRelease();
		}
	}
}
