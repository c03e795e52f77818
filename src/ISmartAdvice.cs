/*
 * Base class for advisor rules that inspect the armory and produce a purchase recommendation.
 * Subclasses implement GetRecommendation and may override CleanUp. The shared helpers read and
 * write the Context field, so a subclass sets Context.Ally before calling CheckWeapon to choose
 * whether slots are judged for a mercenary or for the player.
 */
using UnityEngine;
using System.Linq;

public abstract class ISmartAdvice {
	/// <summary>
	/// Context is a struct held in this field, so Clear() and the helpers change it in place rather
	/// than working on a copy.
	/// </summary>
	public	SmartAdviceContext Context;
	
	public abstract SmartAdvisorRecommendation GetRecommendation ( RuntimeStates rs );
	public virtual void CleanUp ( RuntimeStates rs ) { }

	protected SmartAdvisorRecommendation CheckArmor () {
		SmartAdvisorRecommendation recommendation = SmartAdvisorRecommendation.NONE;
		return recommendation;
	}

	/// <summary>
	/// With no ally, a slot is skipped unless its power exceeds at least one of the equipped
	/// primary and secondary weapons, and a missing equipped slot counts as 0; for example, with
	/// equipped powers 10 and 0, a slot of power 5 passes. With an ally set, only slots of zero or
	/// negative power are skipped.
	/// </summary>
	protected SmartAdvisorRecommendation CheckWeapon ( string failsafe = "" ) {
		SmartAdvisorRecommendation recommendation = SmartAdvisorRecommendation.NONE;
		ArmorySlotWeapon[] slots = Armory.Instance.GetWeaponSlots();
		foreach (ArmorySlotWeapon slot in slots) {
			if (Context.Ally == null) {
				int	allyPower = slot.GetPower();
				int	primaryPower = Armory.Instance.GetEquippedPrimaryWeaponSlot()  != null ? Armory.Instance.GetEquippedPrimaryWeaponSlot().GetPower() : 0;
				int	secondaryPower = Armory.Instance.GetEquippedSecondaryWeaponSlot()  != null ? Armory.Instance.GetEquippedSecondaryWeaponSlot().GetPower() : 0;
				if (allyPower <= primaryPower && allyPower <= secondaryPower) continue;
			}
			else if (slot.GetPower() <= 0) continue;
			if (!slot.IsBuyed()) recommendation = SmartAdvisorRecommendation.NONE;
			if (recommendation != SmartAdvisorRecommendation.NONE) {
				Context.Weapon = slot;
				break;
			}
		}
		return recommendation;
	}

	/// <summary>
	/// Tries grenade, then rocket launcher, then drone, and returns the first result other than
	/// NONE. Single throws unless the armory holds exactly one item slot of each type.
	/// </summary>
	protected SmartAdvisorRecommendation CheckPlayerAttackConsumes () {
		SmartAdvisorRecommendation recommendation = SmartAdvisorRecommendation.NONE;
		// Grenade
		recommendation = CheckItemSlot(Armory.Instance.GetItemSlots().Single(s => s.ItemTemplate.ItemType == ItemEnum.GRENADE), SmartAdvisorRecommendation.BUY_GRENADE);
		if (recommendation != SmartAdvisorRecommendation.NONE) {
			return recommendation;
		}
		recommendation = CheckItemSlot(Armory.Instance.GetItemSlots().Single(s => s.ItemTemplate.ItemType == ItemEnum.ROCKET_LAUNCHER), SmartAdvisorRecommendation.BUY_ROCKET);
		if (recommendation != SmartAdvisorRecommendation.NONE) {
			return recommendation;
		}
		recommendation = CheckItemSlot(Armory.Instance.GetItemSlots().Single(s => s.ItemTemplate.ItemType == ItemEnum.DRONE), SmartAdvisorRecommendation.BUY_DRONE);
		if (recommendation != SmartAdvisorRecommendation.NONE) {
			return recommendation;
		}
		return recommendation;
	}

	private SmartAdvisorRecommendation CheckItemSlot( ArmorySlotItem item, SmartAdvisorRecommendation positiveRecommendation ) {
		SmartAdvisorRecommendation recommendation = SmartAdvisorRecommendation.NONE;
		return recommendation;
	}

}
