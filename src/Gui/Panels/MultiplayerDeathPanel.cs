/*
 * Shows the multiplayer death screen. Show records the start time on the scaled clock, fills in
 * the killer's name, the weapon or item that killed the player and a headshot marker, and opens
 * the panel. Update then advances a countdown label and a fill sprite each frame, and hides the
 * panel once RespawnTime seconds have passed.
 */
namespace Gui.Panels
{
    using UnityEngine;

    public class MultiplayerDeathPanel : BasePanel
    {
        private float _startTime;
        /// <summary>
        /// This value is shared by all instances and should be set before Show, because both the
        /// countdown and the hide time depend on it.
        /// </summary>
        public static int RespawnTime;
        public UISprite TimerSprite;
        public UILabel TimerLabel;
        public UILabel KillerNameLabel;
        public UILabel WeaponNameLabel;
        public UISprite WeaponSprite;
        public GameObject HeadshotGroup;
        public UIAtlas WeaponAtlas;
        public UIAtlas ItemAtlas;

        public void Show(NetClient.Core.NetPlayer killerPlayer, ArmorySlot slot, bool isHeadshot)
        {
            this._startTime = Time.time;
            this.SetTimer(0f);
            this.KillerNameLabel.text = killerPlayer.Name;
            string name = string.Empty;
            string spriteName = string.Empty;
            UIAtlas atlas = null;
            // Only weapon and item slots set a name and sprite; any other slot type leaves the
            // name empty and the atlas null, and the sprite is shown only for weapons.
            switch (slot.SlotType)
            {
                case ArmorySlotType.WEAPON:
                {
                    ArmorySlotWeapon weapon = slot as ArmorySlotWeapon;
                    name = weapon.WeaponTemplate.Weapon.WeaponName;
                    atlas = this.WeaponAtlas;
                    spriteName = weapon.WeaponTemplate.Weapon.SpriteName;
                    break;
                }
                case ArmorySlotType.ITEM:
                {
                    ArmorySlotItem item = slot as ArmorySlotItem;
                    ItemObject itemObject = StaticData.Instance.ItemObjectData.GetItemObject(item.ItemTemplate.ItemType);
                    name = itemObject.ItemName;
                    atlas = this.ItemAtlas;
                    spriteName = itemObject.SpriteName;
                    break;
                }
            }
            this.WeaponSprite.gameObject.SetActive(slot.SlotType == ArmorySlotType.WEAPON);
            this.WeaponNameLabel.text = name;
            this.HeadshotGroup.SetActive(isHeadshot);
            this.WeaponSprite.atlas = atlas;
            Gui.BaseGuiController.SetSprite(this.WeaponSprite, spriteName, 1f);
            this.BaseGuiController.OpenPanel<MultiplayerDeathPanel>(true, false);
        }

        private void SetTimer(float deltaTime)
        {
            // The fill grows from 0 to 1 over RespawnTime while the label counts down; with
            // RespawnTime 5, a delta of 0.5 shows "05" and a delta of 4.2 shows "01".
            float b = deltaTime / ((float) RespawnTime);
            this.TimerLabel.text = Mathf.FloorToInt((RespawnTime - deltaTime) + 1f).ToString("00");
            this.TimerSprite.fillAmount = b;
        }

        private void Update()
        {
            if (Time.time < (this._startTime + RespawnTime))
            {
                float deltaTime = Time.time - this._startTime;
                this.SetTimer(deltaTime);
            }
            else
            {
                this.MarkVisible(false, false);
            }
        }
    }
}
