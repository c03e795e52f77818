/// <summary>
/// Bonus kinds, with Void at 0 and ResurrectAllies last at 9.
/// </summary>
public enum BonusType
{
	Void, 
	Damage, 	
	Armor, 
	InfinityBullets, 
	ReflexBoost, 
	Invisibility, 
	AutoHeal, 
	ExploBullets, 
	Diamonds,
	ResurrectAllies,
}
