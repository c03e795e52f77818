/// <summary>
/// Skill settings asset whose Construct builds a CharacterSkillHeal for the given host from these
/// settings.
/// </summary>
public class HealSkillInfoContainer : SkillInfoContainer
{
	public override CharacterSkill Construct(BaseCharacterController Host)
	{
		return new CharacterSkillHeal(Host, this);
	}
}
