/*
 * Drives one HUD inventory slot, showing the icon, count, cooldown fill and blocked overlay for an
 * inventory object. Initialize ties the slot's button to ClickAction with the slot index. Set
 * fills the visuals from item data, hides the slot when given null, and reports the slot to the
 * HUD panel. Blocking is stored as the disabled state of the slot's Collider2D, which IsBlock
 * reads back.
 */
using System;
using UnityEngine;

public class InventoryItemScript : MonoBehaviour
{
    public UIWidget Widget;
    public UIEventTrigger Button;
    public UISprite ItemIconSprite;
    public UILabel Label;
    public UISprite CooldownSprite;
    public GameObject BlockObject;

    public Action<int> ClickAction;

    public int Index { get; private set; }
    public InventoryObject InventoryObject { get; private set; }

    public bool IsEmpty
    {
        get { return InventoryObject == null; }
    }

    public bool IsBlock
    {
        get { return !gameObject.GetComponent<Collider2D>().enabled; }
    }

    public void Initialize(int index)
    {
        Index = index;
        // The lambda reads ClickAction at click time, so it can be assigned after Initialize but
        // must be non-null when a click arrives.
        Button.onClick.Add(new EventDelegate(() => ClickAction(Index)));
    }

    public void Set(InventoryObject inventoryObject)
    {
        InventoryObject = inventoryObject;
        if (inventoryObject != null)
        {
            var itemObject = StaticData.Instance.ItemObjectData.GetItemObject(inventoryObject.ItemObject);

            Label.text = inventoryObject.Count.ToString();

            string spriteName = itemObject.SpriteName;
            if (HudController.UseInventoryAlternativeIcons && !string.IsNullOrEmpty(itemObject.AlternativeSpriteName))
            {
                spriteName = itemObject.AlternativeSpriteName;
            }

            Gui.BaseGuiController.SetSpriteByHeight(ItemIconSprite, spriteName, true);
            Gui.BaseGuiController.SetSpriteByHeight(CooldownSprite, spriteName, true);

            // A count of zero or less keeps the slot visible but blocked.
            SetBlocked(inventoryObject.Count <= 0);
        }

        SetActive(!IsEmpty);
        Gui.Panels.HudPanel.UpdateInventoryItemState(this);
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetBlocked(bool isBlocked)
    {
        GetComponent<Collider2D>().enabled = !isBlocked;
        BlockObject.SetActive(isBlocked);
    }

    public void SetCooldownFactor(float factor)
    {
        // The fill shows the part that remains, so a factor of 0.25 leaves 0.75 of the cooldown
        // sprite shown.
        CooldownSprite.fillAmount = 1 - factor;
    }
}
