/*
 * Declares a memberless attribute type and a serializable shop item with a count.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class EdtRewardItemDescriptor : PropertyAttribute
{

}

[System.Serializable]
public class RewardItem
{
	public ShopItemTemplate Item;
	public int Count;
}
