/*
 * Base asset for active skills holding cooldown, distance and effect type; Construct returns null
 * here, and subclasses build the actual skill.
 */
using UnityEngine;

public class SkillInfoContainer : ScriptableObject
{
	public float CoolDown;
	public float Distance;
	public EffectOverTimeType Effect;

	public virtual CharacterSkill Construct(BaseCharacterController Host)
	{
	    return null;
	}
}
