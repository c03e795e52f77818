/// <summary>
/// Custom animations: None at 0, then taunts, casts, SpecialAppear at 6.
/// </summary>
public enum CustomAnimation
{
	None,
	TauntGoGo,
	TauntNagibator,
	HealCast,
	ShieldCast,
	OverpowerCast,
	SpecialAppear
}
