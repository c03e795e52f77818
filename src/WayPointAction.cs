/*
 * Base class for behaviours that a WayPoint collects in Awake and runs through LaunchActions for a
 * character, plus two small actions built on it.
 */
using UnityEngine;
using Vexe.Runtime.Types;

public abstract class IWayPointAction : BetterBehaviour
{
	public abstract void Action(BaseCharacterController character);
}

public class WayPointAction_AnimatorPlay : IWayPointAction
{
	public Animator Animator;

	/// <summary>
	/// The trigger hash is computed once for all instances.
	/// </summary>
	private static readonly int PlayHash = Animator.StringToHash("Play");

	public override void Action(BaseCharacterController character)
	{
		this.Animator.SetTrigger(WayPointAction_AnimatorPlay.PlayHash);
	}
}

public class WayPointAction_AttachFreeMoveSystem : IWayPointAction
{
	public override void Action(BaseCharacterController character)
	{
		// The slide system is cleared before the new free-move system is created, which leaves
		// only free movement on the character.
		character.PlayerSlideMoveSystem = null;
		character.PlayerFreeMoveSystem = new PlayerFreeMoveSystem(character);
	}
}
