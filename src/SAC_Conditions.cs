/*
 * Three advice rules. Each resets its Context and returns a recommendation based on the runtime
 * states, or NONE. They use the Check helpers of ISmartAdvice and set Context.Ally when the advice
 * concerns an ally.
 */
using UnityEngine;

public class SAC_PlayerFastDeath : ISmartAdvice
{
    public override SmartAdvisorRecommendation GetRecommendation(RuntimeStates rs)
    {
        // Reset so that a recommendation from an earlier call is never returned.
        Context.Clear();

        if (rs.PlayerDeathIn30Sec)
        {
            Context.Recommendation = CheckArmor();
        }
        return Context.Recommendation;
    }
}

public class SAC_AllyFastDeath : ISmartAdvice
{
    public override SmartAdvisorRecommendation GetRecommendation(RuntimeStates rs)
    {
        Context.Clear();

        if (rs.AllyDeathIn30Sec != null)
        {
            Context.Ally = rs.AllyDeathIn30Sec;
            Context.Recommendation = CheckArmor();
            // Weapon advice for the ally is tried only when armor advice gives nothing.
            if (Context.Recommendation == SmartAdvisorRecommendation.NONE)
            {
                Context.Recommendation = CheckWeapon();
            }
        }
        return Context.Recommendation;
    }
}

public class SAC_PlayerLongDeath : ISmartAdvice
{
    public override SmartAdvisorRecommendation GetRecommendation(RuntimeStates rs)
    {
        Context.Clear();

        if (rs.PlayerDeathAfter120Sec)
        {
            // Checks run in priority order and the first result other than NONE is returned:
            // attack consumables, the player's weapon, then each bought mercenary's weapon.
            Context.Recommendation = CheckPlayerAttackConsumes();
            if (Context.Recommendation != SmartAdvisorRecommendation.NONE)
            {
                return Context.Recommendation;
            }

            Context.Recommendation = CheckWeapon("weapon");
            if (Context.Recommendation != SmartAdvisorRecommendation.NONE)
            {
                return Context.Recommendation;
            }

            var mercSlots = Armory.Instance.GetBuyedMercenarySlots();

            foreach(var ms in mercSlots)
            {
                Context.Ally = ms;
                Context.Recommendation = CheckWeapon();

                if (Context.Recommendation != SmartAdvisorRecommendation.NONE)
                {
                    return Context.Recommendation;
                }
            }

            // No mercenary produced advice, so the ally is cleared and NONE is returned.
            Context.Ally = null;
        }
        return Context.Recommendation;
    }
}
