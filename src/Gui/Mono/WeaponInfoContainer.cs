/*
 * Shows a weapon card: its name with level, an animated DPS figure and four stat rows. Initialize
 * builds the rows, stores a value function and a max function for each row in two dictionaries
 * keyed by the row, and then hides the card; the button also hides it. SetWeapon fills the card
 * from a weapon and fades it in, or fades it out for null. SetCompareWeapon sets a second weapon
 * that the DPS label and rows are coloured against. SetCompareWeapon and non-null SetWeapon both
 * end in UpdateInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui.Mono
{
    public class WeaponInfoContainer : BasePanelObject<WeaponInfoContainer.WeaponInfoContainerInitializeParams>
    {
        public class WeaponInfoContainerInitializeParams : BasePanelObjectInitializeParams
        {
            public WeaponInfoContainerInitializeParams() { }
        }
        
        /// <summary>
        /// Scales raw weapon values. The stat-row functions apply it once, while GetWeaponDps
        /// applies it to both damage and fire rate.
        /// </summary>
        private const int CharacteristicFactor = 100;
		
		public TweenAlpha TweenAlpha;

		public UILabel WeaponNameLabel;
        public UILabel DpsLabel;

        private ArmorySlotWeapon _slotWeapon;
        private ArmorySlotWeapon _compareSlotWeapon;

        private readonly List<WeaponCharacteristicInfo> _characteristicInfoList = new List<WeaponCharacteristicInfo>();
        private readonly Dictionary<WeaponCharacteristicInfo, Func<ArmorySlotWeapon, float>> _charValueFuncDict = new Dictionary<WeaponCharacteristicInfo, Func<ArmorySlotWeapon, float>>();
        private readonly Dictionary<WeaponCharacteristicInfo, Func<ArmorySlotWeapon, float>> _charMaxValueFuncDict = new Dictionary<WeaponCharacteristicInfo, Func<ArmorySlotWeapon, float>>();

        public GameObject CharacteristicsParent;

        public UIButton Button;

        public void SetVisible(bool isVisible)
        {
            // Plays the alpha tween forward to show and in reverse to hide, so visibility changes
            // fade rather than switch.
            TweenAlpha.Play(isVisible);
        }

        public void SetWeapon(ArmorySlotWeapon slotWeapon)
        {
            // The previous weapon's DPS is the tween's starting point, so switching weapons counts
            // from the old figure. With no previous weapon it counts up from 0.
            int fromValue = 0;
            
            if (_slotWeapon != null)
            {
                fromValue = GetWeaponDps(_slotWeapon);
            }

            _slotWeapon = slotWeapon;

            // A null weapon clears the stored weapon and fades out without touching the labels or
            // rows, which keep their last values.
            if (slotWeapon == null)
            {
                SetVisible(false);
                return;
            }

            // GetEnhanceLevel is shown plus one, so enhance level 0 reads as level 1.
            WeaponNameLabel.text = string.Format("{0}{1} {2}", Translator.Get("menu\\lv"), slotWeapon.GetEnhanceLevel() + 1, slotWeapon.WeaponTemplate.Weapon.WeaponName);
            WeaponNameLabel.color = slotWeapon.WeaponTemplate.GetGlowColor();

            int dps = GetWeaponDps(slotWeapon);

            TweenValueChange.TweenValue(factor =>
            {
                DpsLabel.text = string.Format("{0}: {1}", Translator.Get("inventory\\dps"), Mathf.RoundToInt(Mathf.Lerp(fromValue, dps, factor)));
            }, 0.3f, 0f);

            _characteristicInfoList.ForEach(info =>
            {
                // Each row gets value over max for the bar and the rounded value for the label.
                // The scale factor cancels in the ratio, so accuracy 0.6 with max 0.8 gives a bar
                // of 0.75 and a label of 60.
                info.SetValue(_charValueFuncDict[info].Invoke(slotWeapon) / _charMaxValueFuncDict[info].Invoke(slotWeapon), Mathf.RoundToInt(_charValueFuncDict[info].Invoke(slotWeapon)));
            });

            UpdateInfo();
            SetVisible(true);
        }

        public void SetCompareWeapon(ArmorySlotWeapon slotWeapon)
        {
            _compareSlotWeapon = slotWeapon;
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            // Without a compare weapon, each row is compared against its own weapon's value, so
            // the rows show neutral colours. With no current weapon, the rows are left untouched.
            if (_slotWeapon == null || _compareSlotWeapon == null)
            {
                DpsLabel.color = Color.white;

                if (_slotWeapon != null)
                {
                    _characteristicInfoList.ForEach(info =>
                    {
                        info.SetCompareValue(Mathf.RoundToInt(_charValueFuncDict[info].Invoke(_slotWeapon)));
                    });
                }

                return;
            }
            
            int dps = GetWeaponDps(_slotWeapon);
            int compareDps = GetWeaponDps(_compareSlotWeapon);

            var color = Color.white;

            // DPS higher than the compare weapon's is green, lower is red, and equal stays white.
            if (dps > compareDps)
            {
                color = Color.green;
            }

            if (dps < compareDps)
            {
                color = Color.red;
            }

            DpsLabel.color = color;

            _characteristicInfoList.ForEach(info =>
            {
                info.SetCompareValue(Mathf.RoundToInt(_charValueFuncDict[info].Invoke(_compareSlotWeapon)));
            });
        }

        private int GetWeaponDps(ArmorySlotWeapon weapon)
        {
            // Both factors are scaled, so damage 0.5 and fire rate 2 give 0.5 × 100 × 2 × 100 =
            // 10000.
            return Mathf.RoundToInt(weapon.GetDamage() * CharacteristicFactor * weapon.GetFireRate() * CharacteristicFactor);
        }

        public override void Initialize(WeaponInfoContainerInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            // Rows appear under CharacteristicsParent in this order; the reload row's value and
            // max come from reload time.
            CreateCharacteristic("inventory\\accuracy", slot => slot.GetAccuracy() * CharacteristicFactor, slot => slot.GetAccuracyMax() * CharacteristicFactor);
            CreateCharacteristic("inventory\\fire_rate", slot => slot.GetFireRate() * CharacteristicFactor, slot => slot.GetFireRateMax() * CharacteristicFactor);
            CreateCharacteristic("inventory\\reload_speed", slot => slot.GetReloadTime() * CharacteristicFactor, slot => slot.GetReloadTimeMax() * CharacteristicFactor);
            CreateCharacteristic("inventory\\damage", slot => slot.GetDamage() * CharacteristicFactor, slot => slot.GetDamageMax() * CharacteristicFactor);

            CharacteristicsParent.GetComponent<UIGrid>().Reposition();

            Button.onClick.Add(new EventDelegate(() =>
            {
                SetVisible(false);
            }));

            SetVisible(false);
        }

        private void CreateCharacteristic(string characteristicKeyName, Func<ArmorySlotWeapon, float> getValueFunc, Func<ArmorySlotWeapon, float> getMaxValueFunc)
        {
            var characteriscitcInfo =
                NGUITools.AddChild<WeaponCharacteristicInfo>(CharacteristicsParent,
                    GuiController.Instance.GuiPrefabHolder.WeaponCharacteristicInfo.gameObject);
            characteriscitcInfo.Initialize(new WeaponCharacteristicInfo.WeaponCharacteristicInfoInitializeParams(characteristicKeyName));
            
            _characteristicInfoList.Add(characteriscitcInfo);
            // The row itself is the key in both dictionaries, which is how SetWeapon and
            // UpdateInfo find its functions.
            _charValueFuncDict.Add(characteriscitcInfo, getValueFunc);
            _charMaxValueFuncDict.Add(characteriscitcInfo, getMaxValueFunc);
        }
    }
}
