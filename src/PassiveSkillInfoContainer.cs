/*
 * Base asset for passive skills; Apply does nothing here, and subclasses override it to change the
 * host.
 */
using UnityEngine;

public class PassiveSkillInfoContainer : ScriptableObject
{
	public virtual void Apply(BaseCharacterController host, int skillLevel)
    {
		
	}
}
