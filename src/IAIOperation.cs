/*
 * Base class for a single AI operation that reads its character through the shared context.
 */
using UnityEngine;

namespace AI;

public abstract class IAIOperation
{
	public AIStrategyContext Context;
	public int Id;
	public abstract AIOpStatus Invoke();
	protected IAIOperation()
	{}
	public virtual void Initialize()
	{}

	protected Vector3 TargetBonePos(bool head = false)
	{
		return Context.Subject.TargetBonePos(head);
	}


	protected Vector3 TargetTopPos()
	{
		// Only a null target gives Vector3.zero here, while a dead or inactive target still
		// returns its position.
		return (Context.Subject.Target==null) ? Vector3.zero :Context.Subject.Target.TopPos;
	}

	protected BaseCharacterController Target
	{
		get
		{
			// Returns null when the target is missing, inactive or dead. The setter writes to the
			// subject without these checks.
			return 
                (((Context.Subject.Target==null) || !Context.Subject.Target.isActiveAndEnabled) || Context.Subject.Target.CharacteristicsController.IsDead)? null : Context.Subject.Target; }
		set { Context.Subject.Target = value; }
	}
	protected bool FindTarget()
	{
		return Context.Subject.FindTarget();
	}

}
