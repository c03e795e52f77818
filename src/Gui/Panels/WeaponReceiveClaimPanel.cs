/*
 * During Initialize, adds one weapon preview under WeaponParent, with no slot assigned, active, at
 * 1.5 times scale, and with its collider turned off.
 */
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class WeaponReceiveClaimPanel : GridClaimPanel
    {
        public GameObject WeaponParent;

        private InventoryWeaponObject _inventoryWeaponObject;

        public override void Initialize()
        {
            base.Initialize();
            _inventoryWeaponObject =
                NGUITools.AddChild<InventoryWeaponObject>(
                    WeaponParent, GuiController.Instance.GuiPrefabHolder.InventoryWeaponObject.gameObject);
            _inventoryWeaponObject.Initialize(new InventoryWeaponObject.InventoryWeaponObjectInitializeParams(0, false, null));
            // With the collider disabled, the preview ignores clicks and hover.
            _inventoryWeaponObject.GetComponent<Collider2D>().enabled = false;
            _inventoryWeaponObject.SetActive(true);
            _inventoryWeaponObject.transform.localScale = Vector3.one * 1.5f;
        }
    }
}
