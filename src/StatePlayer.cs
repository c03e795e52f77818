/*
 * Holds the player's profile: nick, VIP flag, funds, equipment, daily reward and roulette timers,
 * and network credentials. It writes stream format 19 and can still read format 18. The
 * constructor applies defaults and registers the versioned reader and writer methods. After
 * loading, PostLoad lets both timers update and fills empty credentials from device information.
 * Every assignment to Nick raises GameEvents.PlayerNameChanged, including during SetDefaults and
 * loading.
 */
using System.IO;
using UnityEngine;
using StreamUtils;

public sealed class StatePlayer: IGameState
{
	private string m_PlayerName;
    public TimeTracker DailyRewardTracker = new TimeTracker(86400, TimeTracker.Align.Day);
	public int DailyRewardDay;
	public bool IsVip;
	public int ArmorEnhanceLevel;
	public PlayerFund Funds = new PlayerFund();
	public PlayerEquip Equip = new PlayerEquip();
	public bool DiamondDoubleRate;
	public int RouletteTryCount;
	public TimeTracker RouletteTracker = new TimeTracker(86400, TimeTracker.Align.Day);

	public StatePlayer()
	{
		// Runs before the readers are registered, and because it sets Nick, PlayerNameChanged
		// fires during construction.
		SetDefaults();
		RegisterReader(18, Reader_V18);
		RegisterReader(19, Reader_V19);
		RegisterWriter(19, Writer_V19);
	}

	public string Nick
	{
		get { return m_PlayerName; }
		set 
		{
			// The event fires on every assignment, even when the value is unchanged.
			m_PlayerName = value;
			GameEvents.PlayerNameChanged();
		}
	}

	public string NetworkLogin { get; private set; }

	public string NetworkPassword { get; private set; }

	private void Reader_V18(Stream Stream)
	{
		//Имя игрока
		Nick = Methods.ReadUTF8String(Stream);
		IsVip = Methods.ReadBool(Stream);
		DailyRewardDay = Methods.ReadInt32(Stream);
		ArmorEnhanceLevel = Methods.ReadInt32(Stream);

		// Format 18 stores six fund values as Int32 in this fixed order, while format 19 leaves
		// the layout to Funds.ReadFromStream.
		Funds[ArmoryPriceType.GOLD] = Methods.ReadInt32(Stream);
		Funds[ArmoryPriceType.DIAMONDS] = Methods.ReadInt32(Stream);
		Funds[ArmoryPriceType.ENERGY_PVE] = Methods.ReadInt32(Stream);
		Funds[ArmoryPriceType.ENERGY_PVP] = Methods.ReadInt32(Stream);
		Funds[ArmoryPriceType.VALOR] = Methods.ReadInt32(Stream);
		Funds[ArmoryPriceType.EXPERIENCE] = Methods.ReadInt32(Stream);

		Equip.PrimarySlotKey = Methods.ReadUTF8String(Stream);
		// The password sits between the two slot keys, an order the writer must keep.
		NetworkPassword = Methods.ReadUTF8String(Stream);
		Equip.SecondarySlotKey = Methods.ReadUTF8String(Stream);


		// Items are appended, so Equip.Items must start empty, as SetDefaults leaves it.
		int cnt = Methods.ReadInt32(Stream);
		for (int i = 0; i < cnt; i++)
			Equip.Items.Add(Methods.ReadUTF8String(Stream));

		DiamondDoubleRate = Methods.ReadBool(Stream);
		RouletteTryCount = Methods.ReadInt32(Stream);
		NetworkLogin = Methods.ReadUTF8String(Stream);

		RouletteTracker.Read(Stream);
        DailyRewardTracker.Read(Stream);
	}

	private void Reader_V19(Stream Stream)
	{
		//Имя игрока
		Nick = Methods.ReadUTF8String(Stream);
		IsVip = Methods.ReadBool(Stream);
		DailyRewardDay = Methods.ReadInt32(Stream);
		ArmorEnhanceLevel = Methods.ReadInt32(Stream);

		Funds.ReadFromStream(Stream);

		Equip.PrimarySlotKey = Methods.ReadUTF8String(Stream);
		NetworkPassword = Methods.ReadUTF8String(Stream);
		Equip.SecondarySlotKey = Methods.ReadUTF8String(Stream);

		int cnt = Methods.ReadInt32(Stream);
		for (int i = 0; i < cnt; i++)
			Equip.Items.Add(Methods.ReadUTF8String(Stream));

		DiamondDoubleRate = Methods.ReadBool(Stream);
		RouletteTryCount = Methods.ReadInt32(Stream);
		NetworkLogin = Methods.ReadUTF8String(Stream);
		RouletteTracker.Read(Stream);
        DailyRewardTracker.Read(Stream);
	}

	/// <summary>
	/// Writes fields in the same order Reader_V19 reads them.
	/// </summary>
	private void Writer_V19(Stream Stream)
	{
		//Имя игрока
		Methods.WriteUTF8String(Stream, Nick);
		Methods.WriteBool(Stream, IsVip);
		Methods.WriteInt32(Stream, DailyRewardDay);
		Methods.WriteInt32(Stream, ArmorEnhanceLevel);

		Funds.WriteToStream(Stream);

		Methods.WriteUTF8String(Stream, Equip.PrimarySlotKey);
		Methods.WriteUTF8String(Stream, NetworkPassword);
		Methods.WriteUTF8String(Stream, Equip.SecondarySlotKey);
		Methods.WriteInt32(Stream, Equip.Items.Count);
		for (int i = 0; i < Equip.Items.Count; i ++)
			Methods.WriteUTF8String(Stream, Equip.Items[i]);

		Methods.WriteBool(Stream, DiamondDoubleRate);
		Methods.WriteInt32(Stream, RouletteTryCount);
		Methods.WriteUTF8String(Stream, NetworkLogin);
		RouletteTracker.Write(Stream);
        DailyRewardTracker.Write(Stream);
	}

	public override void SetDefaults()
	{
		NetworkLogin = string.Empty;
		NetworkPassword = string.Empty;
		Nick = "Player";
		IsVip = false;
		DiamondDoubleRate = true;
		RouletteTryCount = 1;

		// A new profile starts with 4000 gold and both energy types at PlayerFund.ENERGY_MAX.
		Funds[ArmoryPriceType.GOLD] = 4000;
		Funds[ArmoryPriceType.DIAMONDS] = 0;
		Funds[ArmoryPriceType.EXPERIENCE] = 0;
		Funds[ArmoryPriceType.VALOR] = 0;
		Funds[ArmoryPriceType.ENERGY_PVE] = PlayerFund.ENERGY_MAX;
		Funds[ArmoryPriceType.ENERGY_PVP] = PlayerFund.ENERGY_MAX;

        Equip.PrimarySlotKey = string.Empty;
        Equip.SecondarySlotKey = string.Empty;
        Equip.Items.Clear();

		// The two TimeTrackers are not reset here.
		ArmorEnhanceLevel = 0;
		DailyRewardDay = 0;
	}

	public override void PostLoad()
	{
		DailyRewardTracker.PostLoad();
		RouletteTracker.PostLoad();
		// An empty login is replaced by the device's unique identifier.
		if (NetworkLogin == string.Empty)
			NetworkLogin = SystemInfo.deviceUniqueIdentifier;
		
		// An empty password is built by joining the hash codes of the device model string and the
		// operating-system string.
		if (NetworkPassword == string.Empty)
			NetworkPassword = SystemInfo.deviceModel.GetHashCode().ToString() + SystemInfo.operatingSystem.GetHashCode().ToString();
	}
}
