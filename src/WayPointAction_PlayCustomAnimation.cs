/*
 * Applies per-waypoint movement settings and an optional custom animation to an arriving
 * character: permission to fire while moving, a speed factor, a vehicle top speed, a pause, and a
 * forced crouch into the NoCover pose.
 */
using UnityEngine;

public class WayPointAction_PlayCustomAnimation : IWayPointAction
{
	public float MoveSpeedFactor = 1;
	public bool PlayOnce;
	public float MaxMoveSpeed = -1;
	public bool SendToCrouch;
	public bool CanFire;
	public float DontMoveTime;
	public CustomAnimation Animation;

	/// <summary>
	/// Set on the first Action, so with PlayOnce the action is skipped for later arrivals of any
	/// character.
	/// </summary>
	private bool m_Played;

	public override void Action(BaseCharacterController character)
	{
		if (this.PlayOnce && this.m_Played)
		{
			return;
		}

		this.m_Played = true;

		character.MovementSystem.FireOnMoveAllowed = this.CanFire;
		character.MovementSystem.TargetSpeedFactor = this.MoveSpeedFactor;
		// -1 leaves the vehicle's top speed unchanged, and only vehicle movement systems are
		// affected.
		if (this.MaxMoveSpeed != -1 && character.MovementSystem is VehicleMovementSystem)
			(character.MovementSystem as VehicleMovementSystem).Vehicle.MaxSpeed = this.MaxMoveSpeed;

		// Values up to 0.01 seconds count as no pause.
		if (this.DontMoveTime > 0.01f)
		{
			character.MovementSystem.Wait(this.DontMoveTime);
		}

		if (this.Animation != CustomAnimation.None)
		{
			character.AnimationController.PlayCustomAnimation(this.Animation);
		}

		if (this.SendToCrouch)
		{
			character.AnimationController.SetStandState(false);
			character.AnimationController.ToCover(CoverType.NoCover);
		}
	}
}
