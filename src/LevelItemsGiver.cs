/*
 * A breakable level pickup that, when a player-group hit reaches any child HitBox, grants a fund
 * reward plus one randomly chosen node. SelectRandomNode picks and reveals the node beforehand: a
 * resurrect node with chance one in Items.Length, otherwise an item. The hit handler collects only
 * once, hides the object and adds FundReward to the shared LevelUnappliedReward. It then either
 * revives one ally and calls MercenaryHealAction, or adds one of the item to its slot, equips it
 * and reports through GetItemAction.
 */
using System.Collections.Generic;
using System.Linq;
using ArrayExtension;
using UnityEngine;

[System.Serializable]
public class LevelItemGiver_ItemNode
{
	public bool Resurrect;
	public ItemEnum ItemType;
	public GameObject ModelNode;
	
	/// <summary>
	/// Scratch flag rebuilt by SelectRandomNode when all item slots are full; not saved with the
	/// scene.
	/// </summary>
	[System.NonSerialized]
	public bool Allowed;
}

public class LevelItemGiver : MonoBehaviour
{
	public PlayerPureReward FundReward;
	public LevelItemGiver_ItemNode[] Items;

	/// <summary>
	/// -1 means no node is chosen, and a hit then grants only FundReward.
	/// </summary>
	private int m_SelectedNode = -1;

	private bool m_Collected;

	/// <summary>
	/// Static, so every giver in the level adds into the same pending reward.
	/// </summary>
	public static PlayerPureReward LevelUnappliedReward = new PlayerPureReward();
	public static System.Action<ItemEnum, int> GetItemAction;
	public static System.Action MercenaryHealAction;

	void Awake()
	{
		m_Collected = false;
		List<HitBox> all = new List<HitBox>();
		all.AddRange(GetComponentsInChildren<HitBox>());
		foreach (HitBox hitBox in all)
		{
			hitBox.GetDamageAction = GetDamage;
		}
		// Every model stays hidden until SelectRandomNode reveals the chosen one.
		foreach (LevelItemGiver_ItemNode iNode in Items)
			iNode.ModelNode.SetActive(false);
	}

	public void SelectRandomNode()
	{
		if (Items.GetLength() == 0)
		{
			m_SelectedNode = -1;
			return;
		}

		// With 4 items the resurrect branch is tried 25% of the time; the first Resurrect node in
		// the array wins, and if none exists selection falls through to items.
		if (Random.value < 1f/Items.Length)
		{
			for (int i = 0; i < Items.Length; i++)
			{
				if (Items[i].Resurrect)
				{
					m_SelectedNode = i;
					Items[m_SelectedNode].ModelNode.SetActive(true);
					return;
				}
			}
		}

		Armory armory = Armory.Instance;
		ArmorySlotItem[] equippedItems = armory.GetEquipedItems();
		// Items whose battle count is 0 are unequipped first, which can free slots before the
		// full-slots check below.
		foreach (ArmorySlotItem slotItem in equippedItems)
		{
			if (slotItem.GetBattleCount() == 0)
				armory.UnequipItem(slotItem);
		}
		equippedItems = armory.GetEquipedItems();
		// With every slot in use, only items matching an equipped item type are allowed, so the
		// reward needs no new slot; otherwise any non-resurrect node can be picked, and the -1
		// check below covers no match.
		if (equippedItems.Length >= armory.GetItemSlotsMaxCount())
		{
			for (int j = 0; j < Items.Length; j++)
				Items[j].Allowed = false;
			for (int i = 0; i < equippedItems.Length; i++)
			{
				for (int k = 0; k < Items.Length; k++)
				{
					if (Items[k].ItemType == equippedItems[i].ItemTemplate.ItemType)
					{
						Items[k].Allowed = true;
					}
				}
			}
			m_SelectedNode = Items.SelectRandomIndex(node => node.Allowed);
		}
		else
			m_SelectedNode = Items.SelectRandomIndex(node => !node.Resurrect);

		if (m_SelectedNode != -1)
		{
			Items[m_SelectedNode].ModelNode.SetActive(true);
		}
	}

	private void GetDamage(WeaponHitInfo hitInfo)
	{
		if (hitInfo == null || m_Collected)
			return;
		if (hitInfo.DamagerGroup != CharacterGroup.Player)
			return;
		m_Collected = true;
		
		SoundController.Play2DSound(SoundSample.ItemBonusCollect, 1f, 1f);
		gameObject.SetActive(false);

		LevelUnappliedReward.Add(FundReward);

		if (m_SelectedNode != -1)
		{
			if (Items[m_SelectedNode].Resurrect)
			{
				MainController.Instance.BattleController.ResurrectAllies(1);
				MercenaryHealAction();
			}
			else
			{
				Armory armory = Armory.Instance;
				ItemEnum selected = Items[m_SelectedNode].ItemType;
				// Single throws unless exactly one armory slot has the selected item type.
				var slot = armory.GetItemSlots().Single(s => s.ItemTemplate.ItemType == selected);
				ItemStateInfo itemStateInfo = MainController.GameStates.Shop.ItemSlotInfo(slot.SlotKey);
				int count = 1;
				itemStateInfo.AddTo(ItemsOverrideStage.ChallengeSession, count);
				if (!armory.IsEquipped(slot))
					armory.EquipItem(slot);

				if (CharacterManager.Player != null)
				{
					CharacterManager.Player.UpdateInventorySlots();
					CharacterManager.Player.UpdateInventoryObjectsAction(CharacterManager.Player.Inventory.ToArray());
				}
				GetItemAction(slot.ItemTemplate.ItemType, count);
			}
		}
	}
}
