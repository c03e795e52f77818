/*
 * Top bar showing name, VIP, level progress and currency widgets, and also driving back
 * navigation. Panels register through AddPanelToStack; the back button pops the stack and reshows
 * the panel below, and it stays disabled while the stack holds one panel or none. The energy
 * widget swaps from PvE to PvP while the multiplayer panel is shown. Funds events refresh all
 * widgets, while level and VIP refresh each time the bar shows.
 */
using System;
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class TopPanel : BasePanel
    {
        /// <summary>
        /// One widget per price type; creating a second widget for the same type would throw.
        /// </summary>
        private Dictionary<ArmoryPriceType, MoneyWidget> _moneyWidgets = new Dictionary<ArmoryPriceType, MoneyWidget>();
        /// <summary>
        /// The bottom entry is the base panel; back is usable only while more than one panel is
        /// stacked.
        /// </summary>
        private readonly Stack<BasePanel> _panelStack = new Stack<BasePanel>();

        public UIButton BackButton;
        public UIButton DropDownButton;
        public UISprite DropDownArrowSprite;

        public UILabel NameLabel;
        public UILabel VipLabel;
        public UILabel LevelLabel;
        public UIProgressBar LevelProgressBar;

        public GameObject MoneyWidgetParent;

        /// <summary>
        /// Lets another panel hold back navigation: only when PreCanBackFunc returns false and
        /// PreBackButtonAction is set does the action run instead of the pop.
        /// </summary>
        public Func<bool> PreCanBackFunc;
        public Action PreBackButtonAction;
    
        private BasePanel _currentPanel;

        public override void Initialize()
        {
            base.Initialize();

            var states = MainController.GameStates;
            var funds = states.Player.Funds;

            NameLabel.text = states.Player.Nick;

            CreateEnergyWidget(ArmoryPriceType.ENERGY_PVE);
            CreateEnergyWidget(ArmoryPriceType.ENERGY_PVP);

            CreateMoneyWidget
            (
                ArmoryPriceType.GOLD,
                label =>
                {
                    // The tween starts from the number currently displayed; text that does not
                    // parse starts from 0. The same applies to diamonds and valor.
                    int val;
                    int.TryParse(label.text, out val);
                    TweenValueChange.TweenIntLabelValue(label, val, funds[ArmoryPriceType.GOLD], 0.5f);
                },
                () => BaseGuiController.OpenPanel<BuyCreditsPanel>(),
                () => true
            );

            CreateMoneyWidget
            (
                ArmoryPriceType.DIAMONDS,
                label =>
                {
                    int val;
                    int.TryParse(label.text, out val);
                    TweenValueChange.TweenIntLabelValue(label, val, funds[ArmoryPriceType.DIAMONDS], 0.5f);
                },
                () => BaseGuiController.OpenPanel<BuyDiamondsPanel>(),
                () => true
            );

            CreateMoneyWidget
            (
                ArmoryPriceType.VALOR,
                label =>
                {
                    int val;
                    int.TryParse(label.text, out val);
                    TweenValueChange.TweenIntLabelValue(label, val, funds[ArmoryPriceType.VALOR], 0.5f);
                },
                () => GUICommonGodVoice.ShowText(Translator.Get("top\\mp_desc")),
                null
            );

            // The PvP energy widget starts hidden; the multiplayer panel's show event swaps it in.
            _moneyWidgets[ArmoryPriceType.ENERGY_PVP].SetActive(false);
            MoneyWidgetParent.GetComponent<UIGrid>().Reposition();
        
            DropDownButton.onClick.Add(new EventDelegate(() =>
            {
                var panel = BaseGuiController.GetPanel<SideNavigationPanel>();
                panel.ToggleVisible();
            }));

            BackButton.onClick.Add(new EventDelegate(() =>
            {
                // If the func returns false but no action is set, navigation still proceeds.
                if (PreCanBackFunc != null && !PreCanBackFunc() && PreBackButtonAction != null)
                {
                    PreBackButtonAction();
                    return;
                }

                // With stack [Lobby, Market], back hides Market, pops it, hides all panels, shows
                // Lobby and disables the button because one panel remains.
                if (_panelStack.Count > 1)
                {
                    if (_currentPanel != null)
                    {
                        _currentPanel.MarkVisible(false, false);
                    }

                    _panelStack.Pop();

                    if (_panelStack.Count > 0)
                    {
                        BaseGuiController.HideAll();
                        _currentPanel = _panelStack.Peek();
                        _currentPanel.MarkVisible(true, false);
                    }

                    if (_panelStack.Count == 1)
                    {
                        SetActiveBackButton(false);
                    }
                }
            }));

            // Starts with an empty stack and the back button disabled.
            ClearStack();

            var multiplayerPanel = BaseGuiController.GetPanel<MultiplayerPanel>();
            multiplayerPanel.PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                _moneyWidgets[ArmoryPriceType.ENERGY_PVE].SetActive(false);
                _moneyWidgets[ArmoryPriceType.ENERGY_PVP].SetActive(true);
                MoneyWidgetParent.GetComponent<UIGrid>().Reposition();
            });

            multiplayerPanel.PreHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                _moneyWidgets[ArmoryPriceType.ENERGY_PVE].SetActive(true);
                _moneyWidgets[ArmoryPriceType.ENERGY_PVP].SetActive(false);
                MoneyWidgetParent.GetComponent<UIGrid>().Reposition();
            });

            GameEvents.OnPlayerFundsChanged.Subscribe(GameEventFlag.Global, info => UpdateMoney());
            GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, info => _moneyWidgets[ArmoryPriceType.ENERGY_PVE].UpdateInfo());

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                VipLabel.alpha = states.Player.IsVip ? 1.0f : 0.5f;

                int exp = funds[ArmoryPriceType.EXPERIENCE];
                var level = StaticData.Instance.ExpTableData.GetLevel(exp);
                LevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), level);

                int expCurrentLevel = StaticData.Instance.ExpTableData.GetExp(level);
                int expNextLevel = StaticData.Instance.ExpTableData.GetExp(level + 1);

                // Fraction of the current level's span: exp 1500 between 1000 and 2000 gives 0.5,
                // and the result is clamped to 0..1.
                LevelProgressBar.value = Mathf.Clamp01((float)(exp - expCurrentLevel)/(expNextLevel - expCurrentLevel));
                // The thumb is hidden at zero progress.
                LevelProgressBar.thumb.gameObject.SetActive(LevelProgressBar.value > 0);
            });
        }

        public void UpdateMoney()
        {
            _moneyWidgets.Values.Foreach(money => money.UpdateInfo());
        }

        /// <summary>
        /// Re-adding the current panel is ignored. Back is enabled when the second entry is pushed,
        /// that is when the count is 1 before the push.
        /// </summary>
        public void AddPanelToStack(BasePanel panel)
        {
            if (_currentPanel != null && (_currentPanel.Equals(panel)))
                return;

            _currentPanel = panel;

            if (_panelStack.Count == 1)
            {
                SetActiveBackButton(true);
            }

            _panelStack.Push(panel);
        }

        public BasePanel GetPeekPanel()
        {
            // Returns null on an empty stack rather than throwing.
            return _panelStack.Count > 0 ? _panelStack.Peek() : null;
        }

        public void ClearStack()
        {
            _panelStack.Clear();
            SetActiveBackButton(false);
        }
    
        private void CreateEnergyWidget(ArmoryPriceType priceType)
        {
            // Energy is shown as "value/100", and the plus sign appears only when that fund is 0.
            CreateMoneyWidget(priceType, label => label.text = MainController.GameStates.Player.Funds[priceType] + "/" + 100, () => BaseGuiController.GetPanel<BuyEnergyPanel>().Show(priceType),
                () => MainController.GameStates.Player.Funds[priceType] == 0);
        }
    
        private void CreateMoneyWidget(ArmoryPriceType priceType, Action<UILabel> updateAction, Action clickCallback, Func<bool> getShowPlusFunc)
        {
            var widget = NGUITools.AddChild<MoneyWidget>(MoneyWidgetParent, GuiController.Instance.GuiPrefabHolder.MoneyWidget.gameObject);
            widget.Initialize(new MoneyWidget.MoneyInitializeParams(priceType, updateAction, clickCallback, getShowPlusFunc));

            _moneyWidgets.Add(priceType, widget);
        }

        private void SetActiveBackButton(bool isActive)
        {
            // Disabling the collider blocks clicks, and the visual state is applied immediately.
            BackButton.GetComponent<Collider2D>().enabled = isActive;

            var state = isActive ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
            BackButton.SetState(state, true);
        }
    }
}
