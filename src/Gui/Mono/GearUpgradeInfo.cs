/*
 * Upgrade row that shows a translated stat name once, plus current and upgraded values. The values
 * are read from two functions on every UpdateInfo, so a refresh after an upgrade shows the new
 * numbers.
 */
using System;

namespace Gui.Mono
{
    public class GearUpgradeInfo : BasePanelObject<GearUpgradeInfo.GearUpgradeInfoInitializeParams>
    {
        public UILabel NameLabel;
        public UILabel FromValueLabel;
        public UILabel ToValueLabel;

        public override void Initialize(GearUpgradeInfoInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            NameLabel.text = Translator.Get(InitParams.NameKey);
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            // Both functions are called fresh on each refresh and must be non-null; their integers
            // are shown as plain text.
            FromValueLabel.text = InitParams.GetFromValueFunc().ToString();
            ToValueLabel.text = InitParams.GetToValueFunc().ToString();
        }

        public class GearUpgradeInfoInitializeParams: BasePanelObjectInitializeParams
        {
            public string NameKey;
            public Func<int> GetFromValueFunc;
            public Func<int> GetToValueFunc;

            public GearUpgradeInfoInitializeParams(string nameKey, Func<int> getFromValueFunc, Func<int> getToValueFunc)
            {
                NameKey = nameKey;
                GetFromValueFunc = getFromValueFunc;
                GetToValueFunc = getToValueFunc;
            }
        }
    }
}
