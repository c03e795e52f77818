/*
 * Stat line whose translated name, with a colon appended, is set once. Its value text is pulled
 * from GetValueFunc on each UpdateInfo call, including once during Initialize.
 */
using System;

namespace Gui.Mono
{
    public class LeagueInfoStatWidget : BasePanelObject<LeagueInfoStatWidget.LeagueInfoStatWidgetInitializeParams>
    {
        public UILabel StatNameLabel;
        public UILabel StatValueLabel;

        public override void Initialize(LeagueInfoStatWidgetInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            StatNameLabel.text = Translator.Get(initializeParams.StatNameKey) + ":";
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            // GetValueFunc supplies the finished display text and must be non-null.
            StatValueLabel.text = InitParams.GetValueFunc();
        }

        public class LeagueInfoStatWidgetInitializeParams : BasePanelObjectInitializeParams
        {
            public string StatNameKey;
            public Func<string> GetValueFunc;

            public LeagueInfoStatWidgetInitializeParams(string statNameKey, Func<string> getValueFunc)
            {
                StatNameKey = statNameKey;
                GetValueFunc = getValueFunc;
            }
        }
    }
}
