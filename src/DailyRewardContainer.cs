/*
 * Asset holding an ordered list of daily rewards, each entry referencing one shop pack to grant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DailyRewardContainer : ScriptableObject
{
	[Serializable]
	public class DailyRewardItem
    {
		public ShopPackTemplate Pack;
	}

	public List<DailyRewardItem> Days;
}
