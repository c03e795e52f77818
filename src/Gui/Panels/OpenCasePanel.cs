/*
 * Runs the case-opening screen for one weapon pack at a time. SetReward must be called first: it
 * picks the pack, creates or reuses that pack's case object, loads the pack's prices into the
 * prebuilt buy buttons and shows the panel. The PreShowEvent handler then plays the case's move
 * clip. The end of that clip calls ShowBuyButtons. A buy button calls Armory.BuySlot, and a
 * purchase reported through OnWeaponPackBuyed reaches BuyCase, which fills in the weapon and
 * headline and plays the open clip. The end of the open clip calls ShowReward. _weaponPack and
 * _isBuy are the state these steps share.
 */
using System.Collections.Generic;

using ArrayExtension;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    /// <summary>
    /// Case-opening screen: the case flies in, buy buttons appear, and a purchase plays the open
    /// animation and reveals the weapon.
    /// </summary>
    public class OpenCasePanel : BasePanel
    {
        public UILabel BoxNameLabel;
        public UILabel HeadLabel;
        public UILabel DescriptionLabel;
        public GameObject WeaponObjectParent;
        public UIButton ClaimButton;
        public GameObject BuyButtonParent;
        public UIButton CloseButton;
        public UITweener BuyButtonsTweener;
        public UITweener[] RewardTweeners;
        public GameObject CaseParent;

        private const string CaseMoveAnimation = "CaseMove";
        private const string CaseOpenAnimation = "CaseOpen";

        /// <summary>
        /// Raised with ZeroInfo from ShowBuyButtons once the buy buttons start tweening in.
        /// </summary>
        public GameEvent<GameEvents.EventInfo> ShowBuyButtonEvent = new GameEvent<GameEvents.EventInfo>(false);
        private readonly List<PackBuyButton> _buyButtonList = new List<PackBuyButton>();
        /// <summary>
        /// Keyed by pack; it grows by one case for each distinct pack passed to SetReward and is
        /// never cleared here.
        /// </summary>
        private readonly Dictionary<ArmorySlotWeaponPack, GameObject> _caseDictionary = new Dictionary<ArmorySlotWeaponPack, GameObject>();

        private InventoryWeaponObject _inventoryWeaponObject;

        public override void Initialize()
        {
            base.Initialize();
            // The single weapon display is built once and reused; BuyCase only swaps the weapon
            // shown in it.
            _inventoryWeaponObject = NGUITools.AddChild<InventoryWeaponObject>(WeaponObjectParent, GuiController.Instance.GuiPrefabHolder.InventoryWeaponObject.gameObject);
            _inventoryWeaponObject.Initialize(new InventoryWeaponObject.InventoryWeaponObjectInitializeParams(0, false, null));
            // Its 2D collider is turned off so the display takes no clicks.
            _inventoryWeaponObject.GetComponent<Collider2D>().enabled = false;
            _inventoryWeaponObject.SetActive(true);
            // Doubled in size; a scale of 1,1,1 becomes 2,2,2.
            _inventoryWeaponObject.transform.localScale = Vector3.one*2;

            // Animation events on the case prefab call these when the move and open clips finish.
            CaseEventCatcher.CaseMoveEndAction = ShowBuyButtons;
            // Both actions are set on the CaseEventCatcher type rather than on a case, so every
            // case added in SetReward reports to this panel.
            CaseEventCatcher.CaseOpenAction = ShowReward;

            // Claim waits for the button animation to finish and then hides the panel.
            ClaimButton.onClick.Add(new EventDelegate(() => BaseGuiController.PlayButtonAnimation(ClaimButton,
                                                                                                  () => MarkVisible(false, false))));

            CloseButton.onClick.Add(new EventDelegate(() => MarkVisible(false, false)));

            // One button per price of whichever pack has more prices; SetReward indexes this list,
            // so a pack with more prices would overrun it.
            var maxCount =
                Mathf.Max(Armory.Instance.GetGreenPack().GetSellPrices().Length, Armory.Instance.GetPurplePack().GetSellPrices().Length);
            // For example, with 2 green prices and 3 purple prices, maxCount is 3 and three
            // buttons are built.
            for (var i = 0; i < maxCount; ++i)
            {
                CreateBuyButton();
            }

            // BuyCase opens the case stored in _weaponPack, not one taken from the event.
            GameEvents.OnWeaponPackBuyed.Subscribe(GameEventFlag.Global, BuyCase);

            // SetReward must run first: it sets _weaponPack and creates its case, or this lookup
            // throws. Hides the other cases and resets tweens for a new showing.
            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
                                                         {
                                                             // Clearing the flag lets this new showing buy again.
                                                             _isBuy = false;
                                                             foreach (var caseObject in _caseDictionary.Values)
                                                             {
                                                                 caseObject.SetActive(false);
                                                             }
                                                             // _weaponPack still holds the last pack passed to
                                                             // SetReward.
                                                             var gameObject = _caseDictionary[_weaponPack];
                                                             gameObject.SetActive(true);

                                                             var animator = gameObject.GetComponent<Animator>();
                                                             animator.Play(CaseMoveAnimation);

                                                             BoxNameLabel.text = _weaponPack.PackTemplate.PackName;

                                                             RewardTweeners.ForEach(tweener =>
                                                                                    {
                                                                                        // The reward tweens are rewound and paused until the
                                                                                        // open clip calls ShowReward.
                                                                                        tweener.ResetToBeginning();
                                                                                        tweener.enabled = false;
                                                                                    });

                                                             // The buy buttons stay at their start pose until the
                                                             // move clip ends and ShowBuyButtons runs.
                                                             BuyButtonsTweener.ResetToBeginning();
                                                             BuyButtonsTweener.enabled = false;
                                                         });
        }

        private ArmorySlotWeaponPack _weaponPack;

        public void SetReward(ArmorySlotWeaponPack weaponPack)
        {
            // _weaponPack is replaced on every call. The button handlers and BuyCase read it when
            // they run, so they always act on the latest pack.
            _weaponPack = weaponPack;
            // Each pack's case is instantiated once and reused on later showings.
            if(!_caseDictionary.ContainsKey(weaponPack))
            {
                GameObject caseObject = Instantiate(weaponPack.PackTemplate.CasePrefab);
                caseObject.transform.parent = CaseParent.transform;
                // The catcher added here belongs to this case, which lets the prefab's animation
                // events reach the static actions set in Initialize.
                caseObject.AddComponent<CaseEventCatcher>();
                _caseDictionary.Add(weaponPack, caseObject);
            }

            // All buttons are hidden first so only indices matching this pack's prices are shown.
            foreach (var packBuyButton in _buyButtonList)
            {
                packBuyButton.SetActive(false);
            }
            
            var prices = _weaponPack.GetSellPrices();
            for (int index = 0; index < prices.Length; index++)
            {
                var price = prices[index];
                var button = _buyButtonList[index];
                // price and button are declared inside the loop, so each button's click closure
                // keeps its own price.
                button.SetPrice(price.PriceType, price.Price, () => BaseGuiController.PlayButtonAnimation(button.Button, 
                                                               () =>
                                                                {
                                                                    // After a successful buy _isBuy blocks repeat
                                                                    // purchases until the panel is shown again.
                                                                    if (_isBuy)
                                                                    {
                                                                        return;
                                                                    }
                                                                    // The purchase uses the price type of the clicked
                                                                    // button.
                                                                    Armory.Instance.BuySlot(_weaponPack, price.PriceType,
                                                                                                (result, priceType, slot) =>
                                                                                                {
                                                                                                    // On failure the panel closes; success is handled by
                                                                                                    // the OnWeaponPackBuyed event in BuyCase.
                                                                                                    if (result != ArmoryOpResult.OK_SUCCESS)
                                                                                                    {
                                                                                                        NotEnoughMoneyPanel.Error(result, priceType, price.Price);
                                                                                                        ArmoryOpResultExtensio.Feedback(result, SoundSample.BuySound, SoundSample.DefaultError, priceType);
                                                                                                        MarkVisible(false, false);
                                                                                                    }
                                                                                                }
                                                                        );
                                                                }));

                button.SetActive(true);
            }
            // The panel is shown only after the pack, its case and the buttons are ready, because
            // the PreShow handler reads _weaponPack and the dictionary.
            MarkVisible(true, true);
        }

        private void ShowReward()
        {
            // Enabling the tweeners starts them from the beginning, since the PreShow handler
            // rewound them.
            RewardTweeners.ForEach(tweener => tweener.enabled = true);
        }

        private void ShowBuyButtons()
        {
            BuyButtonsTweener.enabled = true;
            // PlayForward moves the buttons from the start pose they were reset to.
            BuyButtonsTweener.PlayForward();

            // The grid is repositioned after SetReward has turned buttons on or off for the
            // current pack.
            BuyButtonParent.GetComponent<UIGrid>().Reposition();

            ShowBuyButtonEvent.Invoke(GameEvents.ZeroInfo);
        }

        private bool _isBuy;
        private void BuyCase(GameEvents.WeaponPackEventInfo eventInfo)
        {
            // The flag is set first, so any later click returns before calling BuySlot.
            _isBuy = true;

            // The weapon shown comes from the slot carried by the event.
            _inventoryWeaponObject.SetWeapon(eventInfo.WeaponSlot);

            var descKey = string.Empty;
            // An unlisted action leaves the key empty.
            switch (eventInfo.Action)
            {
                case GameEvents.WeaponPackEventInfo.ActionType.NORMAL_UNLOCKED:
                    descKey = "case\\weapon_new";
                    break;
                case GameEvents.WeaponPackEventInfo.ActionType.NORMAL_ENHANCED:
                    descKey = "case\\weapon_upgrade";
                    break;
                case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_UNLOCKED:
                    descKey = "case\\blueprint_new";
                    break;
                case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_ACCOMULATED:
                    descKey = "case\\blueprint_upgrade";
                    break;
                case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_ENHANCED:
                    descKey = "case\\blueprint_collect";
                    break;
            }
            HeadLabel.text = Translator.Get(descKey);

            // The description is cleared on every purchase; nothing in this panel fills it in.
            DescriptionLabel.text = string.Empty;

            // Hides the buy buttons while the case opens.
            BuyButtonsTweener.ResetToBeginning();
            BuyButtonsTweener.enabled = false;

            // The open clip plays on the same case that the move clip used at show time.
            var gameObject = _caseDictionary[_weaponPack];
            var animator = gameObject.GetComponent<Animator>();
            animator.Play(CaseOpenAnimation);
        }

        private void CreateBuyButton()
        {
            var packBuyButton = NGUITools.AddChild<PackBuyButton>(BuyButtonParent, GuiController.Instance.GuiPrefabHolder.PackBuyButton.gameObject);
            // Each button starts with no price; SetReward sets the price and click action later.
            packBuyButton.Initialize(null);
            _buyButtonList.Add(packBuyButton);
        }

        /// <summary>
        /// Throws if no buttons were created, i.e. both packs have no prices.
        /// </summary>
        public PackBuyButton GetBuyButton()
        {
            // Index 0 is the first button SetReward fills in, so it is shown whenever the current
            // pack has at least one price.
            return _buyButtonList[0];
        }
    }
}
