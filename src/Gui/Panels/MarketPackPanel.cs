/*
 * Creates one pack object each for Armory's green and purple packs, in that order, and lays them
 * out in a grid.
 */
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class MarketPackPanel : BasePanel
    {
        public GameObject PackParent;

        private List<PackObject> _packObjectList = new List<PackObject>();

        public override void Initialize()
        {
            base.Initialize();

            var armorySlotPackGreen = Armory.Instance.GetGreenPack();
            var armorySlotPackPurple = Armory.Instance.GetPurplePack();

            CreatePackObject(armorySlotPackGreen);
            CreatePackObject(armorySlotPackPurple);

            PackParent.GetComponent<UIGrid>().Reposition();
        }

        public PackObject GetGreenPack()
        {
            // Depends on the creation order in Initialize: the green pack is added first, so it is
            // at index 0. Calling this before Initialize throws.
            return _packObjectList[0];
        }

        #region UI Creating

        private void CreatePackObject(ArmorySlotWeaponPack weaponPack)
        {
            var packObject = NGUITools.AddChild<PackObject>(PackParent, GuiController.Instance.GuiPrefabHolder.PackObject.gameObject);
            packObject.Initialize(new PackObject.PackObjectInitializeParams(weaponPack));
            _packObjectList.Add(packObject);
        }

        #endregion
    }
}
