/*
 * Base for the strategies BasePanel uses to show and hide its panel. Subclasses decide IsVisible
 * and SetVisible, and BasePanel passes on the four events that they are expected to raise. The
 * helpers switch the panel's GameObject and an optional set of scripts on or off.
 */
using ArrayExtension;
using UnityEngine;

namespace Gui
{
    //Gui Panel Controller
    public abstract class BasePanelVisibilityController
    {
        protected BasePanel BasePanel;
        /// <summary>
        /// Never assigned here; a subclass has to fill it before calling SetActiveMonoScripts.
        /// </summary>
        protected MonoBehaviour[] Scripts;

        public BasePanelVisibilityController(BasePanel basePanel)
        {
            BasePanel = basePanel;
        }

        public abstract bool IsVisible { get; }
        public abstract void SetVisible(bool isVisible, bool overlay = false);

        /// <summary>
        /// Readonly, so handlers that BasePanel subscribes in Initialize stay on the same event
        /// objects.
        /// </summary>
        public readonly GameEvent<GameEvents.EventInfo> PreShowEvent = new GameEvent<GameEvents.EventInfo>();
        public readonly GameEvent<GameEvents.EventInfo> PostShowEvent = new GameEvent<GameEvents.EventInfo>();
        public readonly GameEvent<GameEvents.EventInfo> PreHideEvent = new GameEvent<GameEvents.EventInfo>();
        public readonly GameEvent<GameEvents.EventInfo> PostHideEvent = new GameEvent<GameEvents.EventInfo>();

        #region Helpers

        protected void SetActiveMonoScripts(bool isActive)
        {
            Scripts.ForEach(script =>
            {
                script.enabled = isActive;
            });
        }

        protected void SetActive(bool isActive)
        {
            // Acts on BasePanel.Panel's cached GameObject, so Panel has to be assigned.
            NGUITools.SetActive(BasePanel.Panel.cachedGameObject, isActive);
        }

        #endregion
    }
}
