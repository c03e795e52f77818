/// <summary>
/// Damage kinds; the explicit values follow declaration order, so HEAL is 9 and NONE 10.
/// </summary>
public enum DamageType
{
	BULLET,
	EXPLOSION = 1,
	CUSTOM_EXPLOSION,
	IMPACT_FORCE = 3,
	DOT_ACID = 4,
	DOT_FIRE,
	DOT_ELECTICITY,
	POWERUP_ATTACK,
	POWERUP_PROTECTION,
	HEAL,
	NONE
}
