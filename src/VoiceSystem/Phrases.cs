/*
 * Lists the voice phrase kinds, from calling a medic to death.
 */
namespace VoiceSystem
{
	public enum Phrases
	{
		CallMedic,
		Reload,
		Grenade,
		Panic,
		Death,
	}
};
