/*
 * Shows the player's amount of an energy currency out of a maximum of 100, a countdown to the next
 * regeneration, and a refill button priced from the armory's energy refill slot. Show sets
 * _priceType, which the Energy property reads, and loads _slot, which the refill button buys. The
 * amount label is refreshed on PreShow and on every funds change, and Update rewrites the timer
 * each frame.
 */
using System.Text;
using ArrayExtension;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class BuyEnergyPanel : BasePanel
    {
        public UISprite[] EnergySprites;
        public UILabel EnergyValueLabel;
        public UIButton TopCloseButton;
        public UIButton CloseButton;

        public UIButton RefillButton;
        public CenteredGrid RefillButtonGrid;
        public UILabel RefillButtonValue;
        public UISprite RefillButtonMoneyType;

        public Color PlayerEnergyColor;


        public UILabel TimerLabel;
        public CenteredGrid TimerGrid;


        private ArmoryPriceType _priceType;
        private ArmorySlotCurrency _slot;

        /// <summary>
        /// Reads the player's funds for whichever currency Show selected. This class treats 100 as
        /// full throughout.
        /// </summary>
        private int Energy { get { return MainController.GameStates.Player.Funds[_priceType]; } }

        public override void Initialize()
        {
            base.Initialize();


            RefillButton.onClick.Add(new EventDelegate(() =>
            {
                BaseGuiController.PlayButtonAnimation(RefillButton, () =>
                {
                    // At 100 or more the purchase is skipped and a message is shown for 2.5
                    // seconds.
                    if (Energy >= 100)
                    {
                        GUICommonGodVoice.ShowText(Translator.Get("refill\\max_energy"), 2.5f);
                    }
                    else
                    {

                        Armory.Instance.BuySlot(_slot, (opRes, pricePair, slot) =>
                        {
                            // Only a successful purchase hides the panel. Feedback and the
                            // not-enough-money check run for every result, using the first listed
                            // price as the required amount.
                            if (opRes == ArmoryOpResult.OK_SUCCESS)
                            {
                                MarkVisible(false);
                            }

                            opRes.Feedback(SoundSample.BuySound, SoundSample.DefaultError, pricePair);
                            NotEnoughMoneyPanel.Error(opRes, pricePair, _slot.CurrencyTemplate.PriceList[0].Price);
                        });
                    }
                });
            }));

            CloseButton.onClick.Add(new EventDelegate(() =>
            {
                BaseGuiController.PlayButtonAnimation(CloseButton, () =>
                {
                    MarkVisible(false);
                });
            }));
            TopCloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false);
            }));

            GameEvents.OnPlayerFundsChanged.Subscribe(GameEventFlag.Global, info => { UpdateEnergyAmount(); });
            PreShowEvent.Subscribe(GameEventFlag.Global, info => UpdateEnergyAmount());
        }

        public void Update()
        {
            TimerGrid.gameObject.SetActive(Energy < 100);

            if (TimerGrid.gameObject.activeSelf)
            {
                var seconds = MainController.GameStates.Player.Funds.GetNextEnergyRegenTime();
                StringBuilder sb = new StringBuilder();

                // For a whole-number count, 125 seconds gives "2min 5s". 45 seconds gives just
                // "45s", because the minute part is left out when it is zero.
                var mins = seconds / 60;

                if (mins > 0)
                    sb.Append(string.Format("{0}{1} ", mins, "min"));

                var secs = seconds % 60;

                sb.Append(string.Format("{0}{1}", secs, "s"));

                TimerLabel.text = sb.ToString();

                TimerGrid.Reposition();
            }
        }

        private void UpdateEnergyAmount()
        {
            // Wraps the current amount in NGUI color markup built from PlayerEnergyColor and
            // leaves "/100" uncolored, so 37 becomes "[color]37[-]/100".
            EnergyValueLabel.text = string.Format(
                "[{2}]{0}[-]/{1}",
                Energy,
                100,
                NGUIText.EncodeColor(PlayerEnergyColor)
            );
        }

        public void Show(ArmoryPriceType priceType)
        {
            _priceType = priceType;
            EnergySprites.ForEach(sprite => BaseGuiController.SetMoneyType(sprite, priceType));

            _slot = Armory.Instance.GetEnergyRefillSlot(priceType);
            // Only the first price entry of the refill slot is displayed, together with its
            // currency sprite.
            ShopSlotPricePair pricePair = _slot.CurrencyTemplate.PriceList[0];


            RefillButtonValue.text = pricePair.Price.ToString();
            BaseGuiController.SetMoneyType(RefillButtonMoneyType, pricePair.PriceType);

            RefillButtonGrid.Reposition();

            MarkVisible(true, true);
        }
    }
}
