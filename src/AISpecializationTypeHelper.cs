/*
 * Turns an AI specialization value into a localized display name by mapping it to a lowercase key
 * and looking that key up under the spec_type section of Translator.
 */
using ArrayExtension;
using UnityEngine;
public static class AISpecializationTypeHelper
{
	public static string GetSpecializationName (this AICharacterController.AISpecializationType aiSpecializationType)
	{
		// If a value has no case below, the key stays empty and the lookup uses the bare section
		// prefix.
		string translateKey = string.Empty;
		
		switch (aiSpecializationType) {
		case AICharacterController.AISpecializationType.Assault:
			translateKey = "assault";
			break;
		case AICharacterController.AISpecializationType.Boss:
			translateKey = "boss";
			break;
		case AICharacterController.AISpecializationType.Civilian:
			translateKey = "civilian";
			break;
		case AICharacterController.AISpecializationType.Commander:
			translateKey = "commander";
			break;
		case AICharacterController.AISpecializationType.Drone:
			translateKey = "drone";
			break;
		case AICharacterController.AISpecializationType.Engineer:
			translateKey = "engineer";
			break;
		case AICharacterController.AISpecializationType.Flamethrower:
			translateKey = "flamethrower";
			break;
		case AICharacterController.AISpecializationType.Grenadier:
			translateKey = "grenadier";
			break;
		case AICharacterController.AISpecializationType.MachineGunner:
			translateKey = "machinegunner";
			break;
		case AICharacterController.AISpecializationType.Medic:
			translateKey = "medic";
			break;
		case AICharacterController.AISpecializationType.Protector:
			translateKey = "protector";
			break;
		case AICharacterController.AISpecializationType.Rocketeer:
			translateKey = "rocketeer";
			break;
		case AICharacterController.AISpecializationType.Shotgunner:
			translateKey = "shotgunner";
			break;
		case AICharacterController.AISpecializationType.Sniper:
			translateKey = "sniper";
			break;
		case AICharacterController.AISpecializationType.Vehicle:
			translateKey = "vehicle";
			break;
        case AICharacterController.AISpecializationType.Opponent:
            translateKey = "opponent";
            break;
        }
		// The key is prefixed with spec_type and a backslash before lookup; for example, Sniper
		// looks up spec_type\sniper.
		return Translator.Get("spec_type\\" + translateKey);
	}
}
