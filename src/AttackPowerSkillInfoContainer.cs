/// <summary>
/// Skill settings asset whose Construct builds a CharacterSkillAttackPower tied to the given host
/// and to these settings.
/// </summary>
public class AttackPowerSkillInfoContainer : SkillInfoContainer
{
	public override CharacterSkill Construct(BaseCharacterController Host)
	{
		return new CharacterSkillAttackPower(Host, this);
	}
}
