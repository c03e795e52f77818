public class ProtectionSkillInfoContainer : SkillInfoContainer
{
	public override CharacterSkill Construct(BaseCharacterController Host)
	{
		return new CharacterSkillProtection(Host, this);
	}
}
