/*
 * Holds the player's balances, one Int per ArmoryPriceType value, plus the time of the last energy
 * tick, and regenerates both energy kinds at one unit per 90 seconds up to 100. The indexer raises
 * PlayerFundsChanged only on a real change, while AddReward and ReadFromStream write Pocket
 * directly without raising it. The saved form is a byte count, that many Int32 values and an Int64
 * tick.
 */
using System;
using DummySwimmer;
using UnityEngine;

public class PlayerFund
{
	public const long SEC_PER_ENERGY = 90;
	public const int ENERGY_MAX = 100;

	public readonly Int[] Pocket;
	public long LastEnergyTick;

	public PlayerFund()
	{
		LastEnergyTick = 0;
		// Count is the highest enum value plus one, so casting any ArmoryPriceType gives a valid
		// index.
		Pocket = new Int[PriceTypeEnumExposer.Count];
		for (int i = 0; i < Pocket.Length; i++)
			Pocket[i] = new Int(0);
	}
	
	public int this[ArmoryPriceType type]
	{
		get	{	return Pocket[(int)type].Val;	}
		set
		{
			if(value == Pocket[(int)type].Val)
				return;
			Pocket[(int)type].Val = value;
			GameEvents.PlayerFundsChanged();
		}
	}

	public ushort Level
	{
		get { return StaticData.Instance.ExpTableData.GetLevel(this[ArmoryPriceType.EXPERIENCE]);}
	}

	public void AddReward(PlayerPureReward value)
	{
		int[] rewardFunds = value.Funds;
		// Each price type adds the Funds entry at its own index; energy is clamped to 0..100
		// afterwards, so a reward cannot push it past the maximum or below zero.
		for (int i = 0; i < PriceTypeEnumExposer.Count; i++)
			Pocket[i].Val += rewardFunds[i];
		Pocket[(int)ArmoryPriceType.ENERGY_PVE].Val = Mathf.Clamp(Pocket[(int)ArmoryPriceType.ENERGY_PVE].Val, 0, ENERGY_MAX);
		Pocket[(int) ArmoryPriceType.ENERGY_PVP].Val = Mathf.Clamp(Pocket[(int)ArmoryPriceType.ENERGY_PVP].Val, 0, ENERGY_MAX);
	}

	public void EnsureGold(int count)
	{
		if(this[ArmoryPriceType.GOLD] < count)
			this[ArmoryPriceType.GOLD] = count;
	}

	public void EnsureDiamonds(int count)
	{
		if (this[ArmoryPriceType.DIAMONDS] < count)
			this[ArmoryPriceType.DIAMONDS] = count;
	}

	public void ReadFromStream(System.IO.Stream Stream)
	{
		byte count = StreamUtils.Methods.ReadUInt8(Stream);
		// A save holding fewer values than there are price types fills only that many pockets; the
		// rest keep their current values.
		if (count < PriceTypeEnumExposer.Count)
		{
			for (int i = 0; i < count; i++)
			{
				Pocket[i].Val = StreamUtils.Methods.ReadInt32(Stream);
			}
			return;
		}
		else
		{
			for (int i = 0; i < PriceTypeEnumExposer.Count; i++)
				Pocket[i].Val = StreamUtils.Methods.ReadInt32(Stream);
			// Extra stored values are read and discarded so the stream stays aligned for the tick
			// that follows.
			if (count > PriceTypeEnumExposer.Count)
			{
				Debug.LogError("PlayerFund> money type has been reduced. Data loss here!");
				for (int i = 0; i < count - PriceTypeEnumExposer.Count; i++)
					StreamUtils.Methods.ReadInt32(Stream);
			}
		}
		LastEnergyTick = StreamUtils.Methods.ReadInt64(Stream);
		// If the service reports invalidated time, regeneration restarts from the launch time.
		if (MainController.GameStates.Service.TimeInvalidated)
			LastEnergyTick = TimeTracker.LaunchTime;
	}

	public void WriteToStream(System.IO.Stream Stream)
	{
		StreamUtils.Methods.WriteUInt8(Stream, (byte)PriceTypeEnumExposer.Count);
		for (int i = 0; i < Pocket.Length; i++)
			StreamUtils.Methods.WriteInt32(Stream, Pocket[i].Val);
		StreamUtils.Methods.WriteInt64(Stream, LastEnergyTick);
	}

	public void UpdateEnergyAmount()
	{
		long deltaTime = TimeTracker.TimeInFrame - LastEnergyTick;

		// Example: tick 1000, now 1250 gives 250 s, 2 units, and a new tick of 1180, so the 70 s
		// remainder carries over; exactly 90 s does not yet count.
		if (deltaTime > SEC_PER_ENERGY)
		{
			int deltaCount = (int)(deltaTime/SEC_PER_ENERGY);
			LastEnergyTick += deltaCount*SEC_PER_ENERGY;
			// Energy already at or above the maximum is left untouched; otherwise the sum is
			// capped at 100.
			if (Pocket[(int)ArmoryPriceType.ENERGY_PVE].Val < ENERGY_MAX)
				Pocket[(int) ArmoryPriceType.ENERGY_PVE].Val = Mathf.Clamp(Pocket[(int) ArmoryPriceType.ENERGY_PVE].Val + deltaCount, 0, ENERGY_MAX);
			if (Pocket[(int)ArmoryPriceType.ENERGY_PVP].Val < ENERGY_MAX)
				Pocket[(int)ArmoryPriceType.ENERGY_PVP].Val = Mathf.Clamp(Pocket[(int)ArmoryPriceType.ENERGY_PVP].Val + deltaCount, 0, ENERGY_MAX);
			GameEvents.PlayerFundsChanged();
		}
	}

	public void SetEnergyUpdateTime(byte secondsToEnergyUpdate)
	{
		// The tick is set back so the next unit lands after the given seconds: 30 gives now minus
		// 60, and GetNextEnergyRegenTime then returns 30.
		LastEnergyTick = TimeTracker.TimeInFrame + secondsToEnergyUpdate - SEC_PER_ENERGY;
	}

	public long GetNextEnergyRegenTime()
	{
		// An overdue unit gives a negative value, which is reported as 0.
		long remainTime = SEC_PER_ENERGY - (TimeTracker.TimeInFrame - LastEnergyTick);
		if (remainTime < 0)
			remainTime = 0;
		return remainTime;
	}

	public static class PriceTypeEnumExposer
	{
		public static int Count;
		/// <summary>
		/// With enum values 0 through 5, Count becomes 6; if no value exceeds 0, Count stays 0.
		/// </summary>
		static PriceTypeEnumExposer()
		{
			var types = Enum.GetValues(typeof(ArmoryPriceType));
			Count = 0;
			for (int i = 0; i < types.Length; i++)
			{
				if ((int)types.GetValue(i) > Count)
					Count = (int)types.GetValue(i);
			}
			if(Count > 0)
				Count++;			
		}
	}
}
