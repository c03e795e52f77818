/*
 * Displays a single reward either as a currency amount with its money icon (SetReward) or as an
 * experience amount with the exp label (SetExp). Each one toggles the icon/label pair, writes the
 * value, re-centres the grid for the new content width and then shows the object.
 */
using UnityEngine;

namespace Gui.Mono
{
    public class PosibleRewardInfo : MonoBehaviour
    {
        public UISprite IconSprite;
        public UILabel ExpLabel;
        public UILabel ValueLabel;
        public CenteredGrid Grid;

        public void SetReward(ArmoryPriceType priceType, int value, bool tween = false)
        {
            IconSprite.gameObject.SetActive(true);
            ExpLabel.gameObject.SetActive(false);

            BaseGuiController.SetMoneyType(IconSprite, priceType, true);
            SetValue(value, tween);
            Grid.Reposition();

            SetVisible(true);
        }

        public void SetExp(int value, bool tween = false)
        {
            IconSprite.gameObject.SetActive(false);
            ExpLabel.gameObject.SetActive(true);

            SetValue(value, tween);
            Grid.Reposition();
            
            SetVisible(true);
        }

        public void SetVisible(bool isVisible)
        {
            NGUITools.SetActive(gameObject, isVisible);
        }

        private void SetValue(int value, bool tween)
        {
            // With tween on, the label counts up from 0 to value, not from the value shown before.
            if (tween)
            {
                TweenValueChange.TweenIntLabelValue(ValueLabel, 0, value, 0.5f, 0.5f);
            }
            else
            {
                ValueLabel.text = value.ToString();
            }
        }
    }
}
