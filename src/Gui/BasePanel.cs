/*
 * Base for GUI panels that hand visibility to a controller chosen by PanelType in Initialize. The
 * controller starts the panel hidden, and IsVisible, SetVisible and the four show and hide events
 * all go through it, so Initialize must run before any of them. MarkVisible only records the
 * requested state and passes it down the SubPanelObjects tree. Objects registered through
 * ChangeBlockRef stop SetVisible from showing the panel until each of them is released. With
 * LockInShow, the common screen lock is held from each pre-show or pre-hide event until the
 * matching post event.
 */
using System;
using System.Collections;
using ArrayExtension;
using Gui.Mono;
using UnityEngine;

namespace Gui
{
    public abstract class BasePanel : MonoBehaviour
    {
        public enum PanelTypeEnum
        {
            InstantDisable,
            TweenDisable,
            InstantEnableTweenDisable,
            AnimationTween,
            BloodScreen,
        }

        public PanelTypeEnum PanelType = PanelTypeEnum.TweenDisable;

        public UIPanel Panel;
        public BasePanel[] SubPanelObjects;
        public float TweenTime = 0.3f;
        public int InitializeOrder;
        public bool LockInShow;

        private BasePanelVisibilityController _visibilityController;
        protected BaseGuiController BaseGuiController;

        protected BasePanel()
        {
        }

        /// <summary>
        /// Set only by MarkVisible; SetVisible leaves it unchanged.
        /// </summary>
        public bool MarkedVisible { get; private set; }
        public bool Overlay { get; private set; }
        public UIPanelAnimationType AnimationType { get; private set; }

        /// <summary>
        /// Objects currently blocking the panel from being shown; each is stored once, compared
        /// with Equals.
        /// </summary>
        private readonly ArrayList _refCounterList = new ArrayList();

        private bool _isInitialize;
        public bool IsInitialize { get { return _isInitialize; } }

        #region Events

        public GameEvent<GameEvents.EventInfo> PreShowEvent
        {
            get { return _visibilityController.PreShowEvent; }
        }

        public GameEvent<GameEvents.EventInfo> PostShowEvent
        {
            get { return _visibilityController.PostShowEvent; }
        }

        public GameEvent<GameEvents.EventInfo> PreHideEvent
        {
            get { return _visibilityController.PreHideEvent; }
        }

        public GameEvent<GameEvents.EventInfo> PostHideEvent
        {
            get { return _visibilityController.PostHideEvent; }
        }

        #endregion

        public bool IsVisible
        {
            get { return _visibilityController.IsVisible; }
        }
        
        //do not call on start
        public void SetVisible(bool isVisible, bool overlay = false)
        {
            // Showing is ignored while any blocker is registered; hiding is always passed on.
            if (isVisible && _refCounterList.Count > 0)
            {
                return;
            }
            _visibilityController.SetVisible(isVisible, overlay);
        }

        public void MarkVisible(bool isVisible, bool overlay = false, UIPanelAnimationType animationType = UIPanelAnimationType.DEFAULT)
        {
            // Only records the request and cascades it; the controller is not called here.
            MarkedVisible = isVisible;
            Overlay = overlay;
            AnimationType = animationType;

            SetActiveSubPanels(isVisible);
        }

        public void ToggleVisible(bool overlay = false)
        {
            // Inverts the controller's actual visibility, not MarkedVisible, and leaves the
            // animation type at its default.
            MarkVisible(!IsVisible, overlay);
        }

        public void Registraion(BaseGuiController guiController)
        {
            BaseGuiController = guiController;
            BaseGuiController.RegisterPanel(this);
        }

        public virtual void Initialize()
        {
            // The guard keeps the controller from being replaced and the lock handlers from being
            // subscribed twice.
            if (_isInitialize)
            {
                // Reads Panel, so Panel has to be assigned even on this path.
                Debug.Log(string.Format("Panel type={0} name={1} already initialize", GetType().Name, Panel.gameObject.name));
                return;
            }

            _isInitialize = true;
            BasePanelVisibilityController controller = null;
            switch (PanelType)
            {
                case PanelTypeEnum.InstantDisable:
                    controller = new InstantDisableVisibilityController(this);
                    break;
                case PanelTypeEnum.TweenDisable:
                    controller = new TweenDisableVisibilityController(this);
                    break;
                case PanelTypeEnum.InstantEnableTweenDisable:
                    controller = new InstantEnableTweenDisableVisibilityController(this);
                    break;
                case PanelTypeEnum.AnimationTween:
                    controller = new AnimationVisibilityController(this);
                    break;
                case PanelTypeEnum.BloodScreen:
                    controller = new BloodScreenVisibilityController(this);
                    break;
                // Covers any value outside the five named members.
                default:
                    controller = new InstantDisableVisibilityController(this);
                    break;
            }
                
            _visibilityController = controller;

            // Every panel starts hidden, whatever its controller type.
            _visibilityController.SetVisible(false);

            if (LockInShow)
            {
                // Locks when a transition begins and unlocks when it ends, for both showing and
                // hiding.
                PreShowEvent.Subscribe(GameEventFlag.Global, info => Panels.GUICommonScreenLock.Lock());
                PostShowEvent.Subscribe(GameEventFlag.Global, info => Panels.GUICommonScreenLock.Unlock());

                PreHideEvent.Subscribe(GameEventFlag.Global, info => Panels.GUICommonScreenLock.Lock());
                PostHideEvent.Subscribe(GameEventFlag.Global, info => Panels.GUICommonScreenLock.Unlock());
            }
        }

        private void SetActiveSubPanels(bool isActive)
        {
            SubPanelObjects.ForEach(subPanelObject =>
            {
                // Sub panels get overlay false and the default animation, and each one passes the
                // value on to its own sub panels.
                subPanelObject.MarkVisible(isActive);
            });
        }

        public void ChangeBlockRef(bool isVisible, System.Object obj)
        {
            // Showing releases obj, and hiding registers it; no path here changes visibility
            // itself.
            if (isVisible)
            {
                // Each branch below ends with obj removed if it was present; removing a blocker
                // does not show the panel.
                if (_refCounterList.Count > 0)
                {
                    if (_refCounterList.Contains(obj))
                    {
                        _refCounterList.Remove(obj);
                        if (_refCounterList.Count > 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                if (!_refCounterList.Contains(obj))
                {
                    _refCounterList.Add(obj);
                }
            }
        }

        public void AddAnimationGroup(Gui.Mono.TweenAnimationGroup animationGroup)
        {
            // Only animation-tween controllers take groups; any other type, or a call made before
            // Initialize, ignores the group.
            if (_visibilityController is AnimationVisibilityController)
            {
                (_visibilityController as AnimationVisibilityController).AddAnimationGroup(animationGroup);
            }
        }

        public void AddSubPanel(BasePanel basePanel)
        {
            if (SubPanelObjects.Contains(basePanel))
            {
                return;
            }
            // Arrays can't grow, so a copy one longer replaces SubPanelObjects, for example length
            // 2 becomes 3 with the new panel at index 2.
            var newSize = SubPanelObjects.Length + 1;
            var newSubPanelObjectsArray = new BasePanel[newSize];
            SubPanelObjects.CopyTo(newSubPanelObjectsArray, 0);
            newSubPanelObjectsArray[newSize - 1] = basePanel;
            SubPanelObjects = newSubPanelObjectsArray;
        }

        public void RemoveSubPanel(BasePanel basePanel)
        {
            if (!SubPanelObjects.Contains(basePanel))
            {
                return;
            }
            // The copy is one shorter and keeps order: removing b from [a, b, c] gives [a, c].
            int newSize = SubPanelObjects.Length - 1;
            var newSubPanelObjectsArray = new BasePanel[newSize];
            int j = 0;
            for (int i = 0; i < SubPanelObjects.Length; i++)
            {
                BasePanel subPanelObject = SubPanelObjects[i];
                if (subPanelObject.Equals(basePanel))
                {
                    continue;
                }
                newSubPanelObjectsArray[j] = subPanelObject;
                j++;
            }
            SubPanelObjects = newSubPanelObjectsArray;
        }
    }
}
