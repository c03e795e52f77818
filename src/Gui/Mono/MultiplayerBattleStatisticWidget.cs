/*
 * Name and value row. The name is shown exactly as NameKey is given, with no translation. The
 * value is filled only by UpdateInfo, which Initialize does not call, so the value stays empty
 * until the first refresh.
 */
using System;

namespace Gui.Mono
{
    public class MultiplayerBattleStatisticWidget : BasePanelObject<MultiplayerBattleStatisticWidget.MultiplayerBattleStatisticWidgetInitializeParams>
    {
        public UILabel NameLabel;
        public UILabel ValueLabel;

        public override void Initialize(MultiplayerBattleStatisticWidgetInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            NameLabel.text = InitParams.NameKey;
        }

        public void UpdateInfo()
        {
            // GetValueFunc must be non-null; it is called on every refresh.
            ValueLabel.text = InitParams.GetValueFunc();
        }

        public class MultiplayerBattleStatisticWidgetInitializeParams : BasePanelObjectInitializeParams
        {
            public string NameKey;
            public Func<string> GetValueFunc;

            public MultiplayerBattleStatisticWidgetInitializeParams(string nameKey, Func<string> getValueFunc)
            {
                NameKey = nameKey;
                GetValueFunc = getValueFunc;
            }
        }
    }
}
