/*
 * Makes an arriving AI character call a medic, and can first reset the skill cooldowns of every
 * Medic-type AI in CharacterManager.Enemies.
 */
using ArrayExtension;
using UnityEngine;

public class WayPointAction_CallMedic : IWayPointAction
{
	public bool ResetMedicsCoolDowns;
	public override void Action(BaseCharacterController character)
	{
		// The player and other non-AI characters are ignored.
		if(character is AICharacterController)
		{
			if (ResetMedicsCoolDowns)
			{
				foreach (var pro in CharacterManager.Enemies)
				{
					var ai =  pro as AICharacterController;
					if(ai.AIBasicType == AICharacterController.AIBasicTypeEnum.Medic)
						ai.ResetSkillsCoolDowns();
				}
			}
			(character as AICharacterController).CallMedic();
		}
	}
}
