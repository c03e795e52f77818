/*
 * Shows one gear slot's icon, enhancement level and how much of the next level's cost the player
 * holds, and opens the upgrade panel when clicked. The slot is fetched through a delegate on each
 * use, so the tile reflects whatever slot the delegate returns at that moment.
 */
using System;
using UnityEngine;

namespace Gui.Mono {

  public class GearObject : BasePanelObject<GearObject.GearObjectInitializeParams> {
    public UISprite IconSprite;
    public UILabel LevelLabel;
    public UILabel CountLabel;
    public UIButton Button;

    public override void Initialize(GearObjectInitializeParams initializeParams) {
      base.Initialize(initializeParams);

      Button.onClick.Add(new EventDelegate(() => {
        Panels.GearUpgradePanel panel = GuiController.Instance.GetPanel<Panels.GearUpgradePanel>();
        panel.Show(InitParams.GetArmorSlotFunc());
      }));

      UpdateInfo();
    }

    public void UpdateInfo() {
      var armorySlotArmor = InitParams.GetArmorSlotFunc();
      // Without a slot the widgets keep whatever they showed before.
      if (armorySlotArmor == null) {
        return;
      }

      BaseGuiController.SetSpriteByHeight(IconSprite, armorySlotArmor.ArmorTemplate.Armor.SpriteName, true);
      int enhanceLevel = armorySlotArmor.GetEnhanceLevel();
      LevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lv"), enhanceLevel + 1);

      var currentSlotInfo = armorySlotArmor.GetCurrentPricePair(enhanceLevel + 1);
      int playerValue = MainController.GameStates.Player.Funds[currentSlotInfo.PriceType];
      // Funds divided by the next level's price picks the count colour from the progressive colour
      // array; for example, 30 of 120 gives 0.25. The label reads held/price in NGUI [rrggbb]…[-]
      // colour markup.
      float lerpValue = (float) playerValue/currentSlotInfo.Price;
      Color playerColor = BaseGuiController.ColorMasLerp(BaseGuiController.GearProgressiveColors, lerpValue);
      CountLabel.text = string.Format("[{2}]{0}[-][{3}]/{1}[-]", playerValue, currentSlotInfo.Price, NGUIText.EncodeColor(playerColor), NGUIText.EncodeColor(BaseGuiController.GearTextDefaultColor));
    }

    public class GearObjectInitializeParams : BasePanelObjectInitializeParams {
      public Func<ArmorySlotArmor> GetArmorSlotFunc;

      public GearObjectInitializeParams(Func<ArmorySlotArmor> getArmorSlotFunc) {
        GetArmorSlotFunc = getArmorSlotFunc;
      }
    }
  }
}
