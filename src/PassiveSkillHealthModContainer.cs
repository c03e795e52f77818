/*
 * Passive skill multiplying the host's BaseHp by HealthFactor raised to the skill level, rounded;
 * e.g. factor 1.1 at level 2 turns 100 into 121.
 */
using UnityEngine;

public class PassiveSkillHealthModContainer : PassiveSkillInfoContainer
{
    public float HealthFactor = 1;    
    
    public override void Apply(BaseCharacterController host, int skillLevel)
    {
        host.CharacteristicsController.BaseHp = Mathf.RoundToInt(Mathf.Pow(HealthFactor, skillLevel) * host.CharacteristicsController.BaseHp);
    }
}
