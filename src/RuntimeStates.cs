/// <summary>
/// Holds per-battle outcome flags and two loss-streak counters. BattleStart clears the per-battle
/// flags each time, while the streak counters survive only across consecutive RegularBattle starts
/// and are zeroed otherwise. The version 0 reader and writer transfer no field data, so none of
/// these values are restored from the save.
/// </summary>
public sealed class RuntimeStates : IGameState
{
	public bool RegularBattlePlayedAndLoose;
	public bool PlayerDeathAfter120Sec;
	public bool PlayerDeathIn30Sec;
	public ArmorySlotMercenary AllyDeathIn30Sec;
	public bool BattleUsedAllies;
	public int AllAlliesDeadBattlesInRow;
	public int LoosesInRow;
	
	public RuntimeStates ()
	{
		SetDefaults ();

		RegisterReader (0, Reader_V0);

		RegisterWriter (0, Writer_V0);
	}
	
	public override void SetDefaults()
	{
		BattleUsedAllies = false;
		RegularBattlePlayedAndLoose = false;
		PlayerDeathAfter120Sec = false;
		PlayerDeathIn30Sec = false;
		AllyDeathIn30Sec = null;
		AllAlliesDeadBattlesInRow = 0;
		LoosesInRow = 0;
	}
	
	public void BattleStart()
	{
		BattleUsedAllies = false;
		RegularBattlePlayedAndLoose = false;
		PlayerDeathAfter120Sec = false;
		PlayerDeathIn30Sec = false;
		AllyDeathIn30Sec = null;

		if (MainController.GameMode != GameMode.RegularBattle)
		{
			AllAlliesDeadBattlesInRow = 0;
			LoosesInRow = 0;
		}
	}

	private void Reader_V0(System.IO.Stream Stream)
	{

	}
	
	private void Writer_V0(System.IO.Stream Stream)
	{
	}
}
