/*
 * Asset mapping promo code keys to the shop pack each code grants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PromoRewardPair
{
    public string Key;
    public ShopPackTemplate Reward;
}

[Serializable]
public class PromoRewardContainer : ScriptableObject
{
    public List<PromoRewardPair> PromoCodes;
}
