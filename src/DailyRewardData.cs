/*
 * Loads the DailyReward container asset from Resources once, in the constructor, and exposes it
 * read-only.
 */
using UnityEngine;

public class DailyRewardData
{
	private static string ContainerAssetName = "DailyReward";

	public readonly DailyRewardContainer Container;

	public DailyRewardData()
	{
		Container = Resources.Load<DailyRewardContainer>(ContainerAssetName);
	}
}
