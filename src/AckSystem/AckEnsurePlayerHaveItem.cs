/*
 * Makes the player have, or not have, a shop item or weapon. Initialize tops up a consumable
 * item's battle count and equips or unequips it. Invoke then refreshes the player's inventory, or
 * for a weapon template adds or removes the matching weapon slot on the weapon controller.
 */
using System.Linq;

using System;
using ArrayExtension;

namespace AckSystem
{
    public class AckEnsurePlayerHaveItem : BaseAckAction
    {
        public ShopAbstractTemplate Item;
        public Int32 Count;

        public AckEnsurePlayerHaveItem()
        {
            Item = null;
            Count  = 0;
        }

        public override void Initialize(AckContext Context)
        {
            if (CharacterManager.Player==null) return;

            // A weapon template is not a ShopItemTemplate, so the cast gives null and
            // EnsureShopItem returns at once. Weapons are handled only in Invoke.
            EnsureShopItem(Item as ShopItemTemplate, Count);
        }

        /// <summary>
        /// Raises the item's battle count to at least count; it never lowers it. It then equips the
        /// item when count is positive and unequips it when count is zero or less.
        /// </summary>
        public static void EnsureShopItem(ShopItemTemplate item, int count)
        {
            if (item == null)
                return;
            ArmorySlotItem slot = Armory.Instance.GetSlotByShopTemplate(item) as ArmorySlotItem;
            var info            = MainController.GameStates.Shop.ItemSlotInfo(slot.SlotKey);
            int currentCount    = info.BattleCount;
            // Example: a current count of 1 with count 3 adds 2 for this level session. A current
            // count of 5 adds nothing.
            if (currentCount < count)
                info.AddTo(ItemsOverrideStage.LevelSession, count-currentCount);

            if (count>0)
            {
                if (!Armory.Instance.IsEquipped(slot))
                {
                    ArmorySlotItem[] equipedSlots = Armory.Instance.GetEquipedItems();
                    // When every item slot is taken, the first equipped item is unequipped to make
                    // room.
                    if (equipedSlots.Length >= Armory.Instance.GetItemSlotsMaxCount())
                        Armory.Instance.UnequipItem(equipedSlots[0]);
                    Armory.Instance.EquipItem(slot);
                }
            }
            else if (Armory.Instance.IsEquipped(slot))
                Armory.Instance.UnequipItem(slot);
        }

        public override AckActionStatus Invoke()
        {
            if (CharacterManager.Player==null) return AckActionStatus.Failed;

            // After Initialize changed the armory, the player's inventory slots and objects are
            // rebuilt so the change shows up in battle.
            if (Item is ShopItemTemplate && CharacterManager.Player != null)
            {
                CharacterManager.Player.UpdateInventorySlots();
                CharacterManager.Player.UpdateInventoryObjectsAction(
                    CharacterManager.Player.Inventory.ToArray());
            }
            
            if (Item is ShopWeaponTemplate && CharacterManager.Player != null)
            {
                var slot = (ArmorySlotWeapon)Armory.Instance.GetSlotByShopTemplate(Item);
                var wController = CharacterManager.Player.WeaponController;
                // Finds the player's existing weapon slot bound to this armory slot, or null if
                // none.
                var slotWeapon = wController.WeaponSlots.Find(x => x.WeaponShopSlot == slot);
                if (Count > 0)
                {
                    if (slotWeapon == null)
                    {
                        // A missing weapon replaces the current first weapon slot rather than
                        // adding an extra one.
                        wController.WeaponSlots.ReplaceFirst(wController.WeaponSlots[0], new WeaponSlot()
                        {
                            WeaponInfoContainer = slot.WeaponTemplate.Weapon,
                            WeaponShopSlot      = slot
                        });
                        wController.ResetWeaponSlots();
                    }
                }
                else
                {
                    // Every slot matching slotWeapon is removed. The weapon slots are then reset
                    // to apply the new list.
                    wController.WeaponSlots = wController.WeaponSlots.RemoveAllS(slotWeapon);
                    wController.ResetWeaponSlots();
                }
                CharacterManager.Player.GetNewWeaponEvent();
                CharacterManager.Player.GetNewWeaponEvent();
            }
            return AckActionStatus.Succeded;
        }
    }
}
