/*
 * Moves a vehicle character by pushing an invisible mover point toward a destination each physics
 * step, then easing the rigidbody after it instead of applying forces. RunToPoint sets the
 * destination, the arrival threshold and a fixed unit direction. FixedUpdate advances the mover
 * while MoveState is Moving, lerps m_VelocityLerp toward it, writes that point to the rigidbody
 * and turns the body to face the remaining gap. The CarAIControl wheel, body-roll and sound calls
 * are scaled by how far the body actually moved. Reset places both points at the rigidbody
 * position; until it runs they sit at the origin.
 */
using UnityEngine;

public class VehicleMovementSystem : ICharacterMovementSystem
{
	/// <summary>
	/// Looked up among the host's children in the constructor; FixedUpdate reads its speed,
	/// smoothing and rotation settings every step.
	/// </summary>
	public CarAIControl Vehicle;

	/// <summary>
	/// Displacement per physics step, not per second, because fixedDeltaTime is folded in; it is
	/// only refreshed while Moving, so it keeps its last value until Reset.
	/// </summary>
	public Vector3 Speed;

	float m_SpeedReal;
	float m_DiffSpeeds;
	/// <summary>
	/// Squared gap between the mover and the lerped point, captured on arrival; the braking branch
	/// measures how much of that gap is left.
	/// </summary>
	float m_DistanceToTarget;

	bool m_MovingStop;
	float m_MovingThreshold;
	Vector3 m_MovingDest;
	float m_Distance = 1.0F;

	float m_TargetSpeed;
	float m_DeltaScale;

	float m_DeltaAngleY;

	float m_LastAngleY;

	float m_AccelBrake;

	Vector3 m_VectorMover;
	Vector3 m_Velocity;
	Vector3 m_VectorUp = Vector3.up;
	Vector3 m_VectorZero = Vector3.zero;

	Vector3 m_VelocityLerp;
	float m_TimeLerpVelocity;
	Vector3 m_TransformPosition;
	Vector3 m_TransformPositionLast;

	Quaternion m_Rotation;

	Vector3 m_TransformEulerAngles;
	Quaternion m_LookTarget;
	Vector3 m_DirectionRot;

	public VehicleMovementSystem (BaseCharacterController Host) : base (Host)
	{
		this.Host = Host;
		transform = Host.transform;

		Vehicle = Host.GetComponentInChildren<CarAIControl> ();

		HaveGizmoz = false;
		FireOnMoveAllowed = true;
	}


	public override float MovementSpeed ()
	{
		return Speed.magnitude;
	}

	public override void FixedUpdate ()
	{
		base.FixedUpdate ();

		m_DeltaScale = Time.fixedDeltaTime;

		if (Vehicle.UseSmoothAccelerate) {
			// With MaxSpeed 10, factor 1, SmoothAccelerate 2 and dt 0.02, each step closes 4% of
			// the remaining gap: 0, 0.4, 0.784.
			m_TargetSpeed = Mathf.Lerp (m_TargetSpeed, Vehicle.MaxSpeed * MoveSpeedFactor, Vehicle.SmoothAccelerate * m_DeltaScale);
		} else {
			m_TargetSpeed = Vehicle.MaxSpeed * MoveSpeedFactor;
		}

		m_TransformEulerAngles = transform.eulerAngles;
		m_Rotation = rigbody.rotation;

		m_TransformPosition = rigbody.position;
		m_SpeedReal = (m_TransformPosition - m_TransformPositionLast).sqrMagnitude;
		m_TransformPositionLast = m_TransformPosition;

		// Ratio of squared per-step displacement to squared commanded step, clamped to 0..1, so
		// wheels and sound scale with how far the body actually moved. If Speed is zero the
		// ratio is taken as 1 when the body moved and 0 when it did not.
		m_DiffSpeeds = (Speed.sqrMagnitude > 0.0F) ? m_SpeedReal / Speed.sqrMagnitude : (m_SpeedReal > 0.0F ? 1.0F : 0.0F);
		m_DiffSpeeds = Mathf.Clamp01 (m_DiffSpeeds);

		m_DeltaAngleY = m_TransformEulerAngles.y - m_LastAngleY;
		m_LastAngleY = m_TransformEulerAngles.y;
		// Clamped to ±1 degree per step; a wrap from 359 to 1 gives -358, which clamps to -1.
		m_DeltaAngleY = Mathf.Clamp (m_DeltaAngleY, -1, 1);

		m_DirectionRot = (m_VectorMover - m_VelocityLerp).normalized;
		if (m_MovingStop) {

			if (m_Distance < m_DistanceToTarget && MoveState != MoveStateEnum.Moving) {

				// Arrival gap 4 and current gap 1 give 0.75, so wheels and sound get 0.25 and the
				// brake is -0.25. On the first step after arrival the two values are equal, so the
				// else branch runs instead.
				float _normalizedDistance = 1.0F - (m_Distance / m_DistanceToTarget);
				m_AccelBrake = -(1.0f - _normalizedDistance);


				Vehicle.UpdateWheels (m_DeltaAngleY, 1.0f - _normalizedDistance, m_DeltaScale);
				Vehicle.RollBody (m_DeltaAngleY, m_AccelBrake, m_DeltaScale);


				Vehicle.UpdateSound (m_TargetSpeed * (1.0f - _normalizedDistance), 1.0f - _normalizedDistance);
			} else {

				Vehicle.UpdateWheels (m_DeltaAngleY, m_TargetSpeed * m_DiffSpeeds, m_DeltaScale);
				Vehicle.RollBody (m_DeltaAngleY, m_AccelBrake, m_DeltaScale);
				Vehicle.UpdateSound (m_TargetSpeed * m_DiffSpeeds, 1.0f);
			}

			// Skips turning when the gap is tiny, so LookRotation never gets a near-zero direction
			// while the car settles.
			if ((m_VectorMover - m_VelocityLerp).sqrMagnitude > 0.0005f) {
				m_LookTarget = Quaternion.LookRotation (m_DirectionRot, m_VectorUp);
				// With RotationSpeed 60 and dt 0.02, the slerp fraction is 0.04 per step.
				rigbody.MoveRotation (Quaternion.Slerp (m_Rotation, m_LookTarget, Vehicle.RotationSpeed / 30 * m_DeltaScale));
			}

		} else {

			// Peaks at 0.25 when m_DiffSpeeds is 0.5 and is zero at 0 and 1.
			m_AccelBrake = (1.0f - m_DiffSpeeds) * m_DiffSpeeds;

			if (m_DirectionRot != m_VectorZero) {
				m_LookTarget = Quaternion.LookRotation (m_DirectionRot, m_VectorUp);
			} else {
				m_LookTarget = Quaternion.LookRotation (transform.forward, m_VectorUp);
			}

			rigbody.MoveRotation (Quaternion.Slerp (m_Rotation, m_LookTarget, Vehicle.RotationSpeed / 30 * m_DeltaScale));

			Vehicle.UpdateWheels (m_DeltaAngleY, m_TargetSpeed * m_DiffSpeeds, m_DeltaScale);
			Vehicle.RollBody (m_DeltaAngleY, m_AccelBrake, m_DeltaScale);
			Vehicle.UpdateSound (m_TargetSpeed * m_DiffSpeeds, 1.0f);
		}



		if (MoveState == MoveStateEnum.Moving) {
			Speed = m_Velocity * m_TargetSpeed * m_DeltaScale;
			m_VectorMover += Speed;

			Host.ChangeCharacterState (CharacterStateEnum.MOVE);
		}

		// The follow rate eases toward a third of the target speed; at zero target speed both
		// lerps stall.
		m_TimeLerpVelocity = Mathf.Lerp (m_TimeLerpVelocity, m_TargetSpeed / 3.0f, m_DeltaScale * (m_TargetSpeed / 6.0f));
		m_VelocityLerp = Vector3.Lerp (m_VelocityLerp, m_VectorMover, m_DeltaScale * m_TimeLerpVelocity);

		// Position is written directly every step, so physics forces do not carry the car.
		rigbody.position = m_VelocityLerp;
	

		if (MoveState != MoveStateEnum.Moving) {	

			m_Distance = (m_VectorMover - m_VelocityLerp).sqrMagnitude;

		} else {


			m_Distance = (m_MovingDest - m_VectorMover).sqrMagnitude;

			// The threshold is compared with a squared distance, so 0.2 means within about 0.45
			// units.
			if (m_Distance < m_MovingThreshold) {
				
				m_DistanceToTarget = (m_VectorMover - m_VelocityLerp).sqrMagnitude;
				m_Distance = (m_VectorMover - m_VelocityLerp).sqrMagnitude;
				StopMoving (m_MovingStop);
				// Overrides the Idle state that StopMoving sets, so the mover stays put and the
				// braking branch can run.
				MoveState = MoveStateEnum.Finished;
			}
		}
	}

	public override void RunToPoint (Transform point, float targetThreshold = 0.2F, bool GoIdleAtFinish = true)
	{
		m_MovingStop = GoIdleAtFinish;
		// Zero falls back to the host's TargetThreshold.
		m_MovingThreshold = (targetThreshold == 0.0F) ? Host.TargetThreshold : targetThreshold;

		m_MovingDest = point.position;

		// Direction is measured from the mover, not from the body.
		m_Velocity = (m_MovingDest - m_VectorMover).normalized;

		MoveState = MoveStateEnum.Moving;
	}

	public override void RunToPoint (Vector3 point, float targetThreshold = 2.0F, bool GoIdleAtFinish = true)
	{
		Debug.LogError ("VehicleMovementSystem: have no move method to point");
	}

	public override void StopMoving (bool NeedIdleAnim = true)
	{
		MoveState = MoveStateEnum.Idle;
		Host.ChangeCharacterState (CharacterStateEnum.COVER);
	}

	public override void LookToXZ (float x, float z, bool instant = false)
	{

	}


	public override void Update ()
	{
		
	}

	public override void Reset ()
	{
		base.Reset ();
		MoveState = MoveStateEnum.Idle;
		FireOnMoveAllowed = true;
		HaveGizmoz = true;

		m_DirectionRot = (m_MovingDest - m_VelocityLerp).normalized;

		m_VelocityLerp = m_VectorMover = rigbody.position;
		m_MovingDest = rigbody.position;
		Speed = Vector3.zero;

		m_TargetSpeed = 0;

		m_MovingStop = false;

		rigbody.drag = 80;
		rigbody.angularDrag = 80;

	}
	public override void OnDrawGizmos ()
	{	
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (m_VectorMover, 0.3f);

		Gizmos.color = Color.blue;
		Gizmos.DrawSphere (m_VelocityLerp, 0.3f);
	}
}
