/*
 * Kill-feed entry: SetMessage fills the killer and victim names in their race colors, the weapon
 * or item name and a headshot marker. SetActive(true) records when the entry was shown, and Update
 * calls the despawn action once ShowTime seconds have passed. Initialize leaves the entry hidden
 * until the caller shows it.
 */
using System;
using NetClient;
using NetClient.Core;
using UnityEngine;

namespace Gui.Mono
{
    public class KillMessageInfo : BasePanelObject<KillMessageInfo.KillMessageInfoInitializeParams>
    {
        public UILabel KillerLabel;
        public UILabel VictimLabel;
        public UILabel WeaponNameLabel;
        public GameObject HeadshotGroup;
        public CenteredGrid Grid;
        private float _showTime = 0f;
        public float ShowTime = 5f;

        public override void Initialize(KillMessageInfoInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            SetActive(false);
        }

        public void Update()
        {
            // Unity calls Update only on active objects, so timing starts from SetActive(true).
            // Shown at 10s with ShowTime 5, the entry first despawns on the first frame after 15s;
            // the action is then called every frame until it deactivates or removes the object.
            if (Time.time > _showTime + ShowTime)
            {
                InitParams.DespawnAction();
            }
        }

        public void SetActive(bool isActive)
        {
            if(isActive)
                _showTime = Time.time;
            gameObject.SetActive(isActive);
        }

        public void SetMessage(NetPlayer killer, NetPlayer victim, ArmorySlot slot, bool isHeadshot)
        {
            KillerLabel.text = killer.Name;
            KillerLabel.color = BaseGuiController.GetMultiplayerRaceColor(killer.Race);

            VictimLabel.text = victim.Name;
            VictimLabel.color = BaseGuiController.GetMultiplayerRaceColor(victim.Race);

            // Slot types other than weapon and item leave the key empty, so the label reads "()".
            string slotKey = string.Empty;
            switch(slot.SlotType)
            {
                case ArmorySlotType.WEAPON: slotKey = ((ArmorySlotWeapon)slot).WeaponTemplate.Weapon.WeaponName; break;
                case ArmorySlotType.ITEM: slotKey = StaticData.Instance.ItemObjectData.GetItemObject(((ArmorySlotItem)slot).ItemTemplate.ItemType).ItemName; break;
            }
            WeaponNameLabel.text = string.Format("({0})", slotKey);

            HeadshotGroup.SetActive(isHeadshot);

            // The grid is repositioned because the label widths have just changed.
            Grid.Reposition();
        }


        public class KillMessageInfoInitializeParams : BasePanelObjectInitializeParams
        {
            public Action DespawnAction;

            public KillMessageInfoInitializeParams(Action despawnAction)
            {
                DespawnAction = despawnAction;
            }
        }
    }
}
