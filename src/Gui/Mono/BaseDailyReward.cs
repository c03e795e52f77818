/*
 * Panel object that stores a callback at initialization and runs it on each UpdateInfo call, so
 * all refresh logic comes from the caller.
 */
using System;

namespace Gui.Mono
{
    public class BaseDailyReward : BasePanelObject<BaseDailyReward.BaseDailyRewardInitializeParams>
    {
        public override void Initialize(BaseDailyRewardInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
        }

        public void UpdateInfo()
        {
            // UpdateAction is invoked without a null check, so it must be non-null.
            InitParams.UpdateAction();
        }

        public class BaseDailyRewardInitializeParams : BasePanelObjectInitializeParams
        {
            public Action UpdateAction;

            public BaseDailyRewardInitializeParams(Action updateAction)
            {
                UpdateAction = updateAction;
            }
        }
    }
}
