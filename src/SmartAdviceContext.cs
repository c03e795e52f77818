/// <summary>
/// Mutable result of one advisor pass; Clear resets all four fields before each pass.
/// </summary>
public struct SmartAdviceContext {
	public	string	FailSafe;
	public	ArmorySlotMercenary	Ally;
	public	ArmorySlotWeapon	Weapon;
	public	SmartAdvisorRecommendation Recommendation;
	
	public void Clear () {
		FailSafe = string.Empty;
		Ally = null;
		Weapon = null;
		Recommendation = SmartAdvisorRecommendation.NONE;
	}
}
