/*
 * Advisor rule that acts once rs.AllAlliesDeadBattlesInRow reaches 5. It first tries armor and
 * then weapon advice for each bought mercenary, then the player's weapon, then attack consumables,
 * and returns the first recommendation that is not NONE.
 */
using UnityEngine;

public class SAC_AllAlliesDeath: ISmartAdvice {
	
	public override SmartAdvisorRecommendation GetRecommendation( RuntimeStates rs ) {
		Context.Clear();
		if (rs.AllAlliesDeadBattlesInRow >= 5) {
			// Mental support
			ArmorySlotMercenary[] mercs = Armory.Instance.GetBuyedMercenarySlots();
			foreach (ArmorySlotMercenary am in mercs) {
				Context.Ally = am;
				Context.Recommendation = CheckArmor();
				if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
				Context.Recommendation = CheckWeapon();
				if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
			}
			// Player support
			Context.Ally = null;
			Context.Recommendation = CheckWeapon("weapon");
			if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
			Context.Recommendation = CheckPlayerAttackConsumes();
			if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
		}
		return Context.Recommendation;
	}
	/// <summary>
	/// Zeroing the counter stops this rule from firing again until the streak builds back up to 5.
	/// </summary>
	public override void CleanUp ( RuntimeStates rs ) {
		rs.AllAlliesDeadBattlesInRow = 0;
	}
}
