/*
 * Advisor rule that acts once rs.LoosesInRow reaches 3. Half the time, if a free pack slot exists,
 * it recommends a pack outright. Otherwise it tries armor, then the player's weapon, then each
 * bought mercenary's armor and weapon, and returns the first result that is not NONE. CleanUp
 * zeroes the counter.
 */
using UnityEngine;

public class SAC_ManyLooseInRow: ISmartAdvice {
	
	public override SmartAdvisorRecommendation GetRecommendation( RuntimeStates rs ) {
		Context.Clear();
		if (rs.LoosesInRow >= 3) {
			if (Random.value < 0.5f && Armory.Instance.GetFirstAvailablePackSlot() != null) {
				Context.Recommendation = SmartAdvisorRecommendation.BUY_PACK;
				return Context.Recommendation;
			}
			// Mental support
			Context.Recommendation = CheckArmor();
			if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
			// Player focused support
			Context.Recommendation = CheckWeapon("weapon");
			if (Context.Recommendation != SmartAdvisorRecommendation.NONE) {
				// A non-empty FailSafe gives attack consumables priority over the weapon advice,
				// which is kept in backUp and returned if the consumables yield NONE.
				if (Context.FailSafe != string.Empty) {
					SmartAdvisorRecommendation backUp = Context.Recommendation;
					Context.Recommendation = CheckPlayerAttackConsumes();
					if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
					Context.Recommendation = backUp;
				}
				return Context.Recommendation;
			}
			ArmorySlotMercenary[] mercs = Armory.Instance.GetBuyedMercenarySlots();
			foreach (ArmorySlotMercenary am in mercs) {
				Context.Ally = am;
				Context.Recommendation = CheckArmor();
				if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
				Context.Recommendation = CheckWeapon();
				if (Context.Recommendation != SmartAdvisorRecommendation.NONE) return Context.Recommendation;
			}
			// Clearing Ally keeps the last mercenary from the loop out of the context after a pass
			// that found nothing.
			Context.Ally = null;
		}
		return Context.Recommendation;
	}
	public override void CleanUp ( RuntimeStates rs ) {
		rs.LoosesInRow = 0;
	}
	
}
