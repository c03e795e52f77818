/*
 * Shows the primary weapon, the optional secondary weapon and the ammo count during battle. The
 * swap button calls the battle controller's SwitchWeapon, and the caller then pushes the new pair
 * through SetWeapons.
 */
#region

using UnityEngine;

#endregion

namespace Gui.Panels
{
	public class BattleWeaponPanel : BasePanel
	{
		public UILabel MainWeaponNameLabel;
		public UISprite MainWeaponSprite;
		public UISprite MainWeaponEffectSprite;
		public UILabel AmmoLabel;

		public GameObject SecondaryWeaponObject;
		public UIButton SwapWeaponButton;
		public UILabel SecondaryWeaponNameLabel;
		public UISprite SecondaryWeaponSprite;
		public UISprite SecondaryWeaponEffectSprite;

		public float WeaponSpriteScaleFactor;

		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();

			SwapWeaponButton.onClick.Add(new EventDelegate(() =>
			{
				MainController.Instance.BattleController.SwitchWeapon();
			}));
		}

		#endregion

		public void SetAmmo(int currentAmmo, int maxAmmo)
		{
			AmmoLabel.text = string.Format("{0}/{1}", currentAmmo, maxAmmo);
		}

		public void SetWeapons(WeaponInfoContainer primary, WeaponInfoContainer secondary)
		{
			// The primary sprite is always drawn at scale 1. The secondary sprite uses
			// WeaponSpriteScaleFactor.
			BaseGuiController.SetSprite(MainWeaponSprite, primary.SpriteName, 1f);
			BaseGuiController.SetWeaponEffect(MainWeaponEffectSprite, primary, true);
			MainWeaponNameLabel.text = primary.WeaponName;

			// The swap button's state always follows the secondary block. Both are toggled only
			// when the presence of a secondary weapon changes, so repeated calls leave them alone.
			if (secondary == null)
			{
				if (SecondaryWeaponObject.activeSelf)
				{
					SwapWeaponButton.gameObject.SetActive(false);
					SecondaryWeaponObject.SetActive(false);
				}
			}
			else
			{
				if (!SecondaryWeaponObject.activeSelf)
				{
					SwapWeaponButton.gameObject.SetActive(true);
					SecondaryWeaponObject.SetActive(true);
				}
				BaseGuiController.SetSprite(SecondaryWeaponSprite, secondary.SpriteName, WeaponSpriteScaleFactor);
				BaseGuiController.SetWeaponEffect(SecondaryWeaponEffectSprite, secondary, true);
				SecondaryWeaponNameLabel.text = secondary.WeaponName;
			}
		}
	}
}
