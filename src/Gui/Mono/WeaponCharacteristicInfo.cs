/*
 * Shows one weapon stat as a translated name, a number and a progress bar. SetValue animates the
 * number and the bar toward new values, and SetCompareValue stores a second number. After either
 * call, UpdateInfo colours the label and bar by comparing the two. Update watches the bar's
 * foreground visibility and forces a bar refresh when it turns visible.
 */
using UnityEngine;

namespace Gui.Mono
{
	public class WeaponCharacteristicInfo : BasePanelObject<WeaponCharacteristicInfo.WeaponCharacteristicInfoInitializeParams>
	{
		public UILabel CharacteristicNameLabel;
		public UILabel ValueLabel;
		public UIProgressBar ProgressBar;

		private int _value;
		/// <summary>
		/// Stays null until SetCompareValue is first called; while null, the colours stay white and
		/// default.
		/// </summary>
		private int? _compareValue;

		private bool _lastFrameVisibility;

		private Color _defaultColor;

		public class WeaponCharacteristicInfoInitializeParams : BasePanelObjectInitializeParams
		{
			public string CharacteristicKeyName;

			public WeaponCharacteristicInfoInitializeParams(string characteristicKeyName)
			{
				CharacteristicKeyName = characteristicKeyName;
			}
		}

		public override void Initialize(WeaponCharacteristicInfoInitializeParams initializeParams)
		{
			base.Initialize(initializeParams);

			CharacteristicNameLabel.text = Translator.Get(initializeParams.CharacteristicKeyName);
			_lastFrameVisibility = false;

			// Keeps the bar's starting colour so UpdateInfo can restore it when the values are
			// equal or no comparison is set.
			_defaultColor = ProgressBar.foregroundWidget.color;

			ValueLabel.text = "0";
			ProgressBar.value = 0;
		}

		public void SetValue(float progressBarValue, int value)
		{
			// The old value is captured before it is overwritten, so the label counts linearly
			// from it. The bar instead eases, because each step lerps from the bar's already-moved
			// value toward the target.
			int wasValue = _value;
			_value = value;

			TweenValueChange.TweenValue(factor =>
			{
				int v = Mathf.RoundToInt(Mathf.Lerp(wasValue, _value, factor));
				ValueLabel.text = v.ToString();
				ProgressBar.value = Mathf.Lerp(ProgressBar.value, progressBarValue, factor);
			}, 0.3f, 0f);

            UpdateInfo();
        }

        public void SetCompareValue(int compareValue)
        {
            _compareValue = compareValue;
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            var valueColor = Color.white;
            var foregroundColor = _defaultColor;

            if (_compareValue != null)
            {
                // A compare value above the shown value turns label and bar red, below turns them
                // green, and equal keeps white and the default colour. For example, a compare of
                // 80 against 60 shows red.
                if (_compareValue > _value)
                {
                    valueColor = foregroundColor = Color.red;
                }

                if (_compareValue < _value)
                {
                    valueColor = foregroundColor = Color.green;
                }
            }

            ValueLabel.color = valueColor;
            ProgressBar.foregroundWidget.color = foregroundColor;
        }

        void Update()
		{
			bool isForegroundVisible = ProgressBar.foregroundWidget.isVisible;

			// Only the change from hidden to visible forces an update, not every visible frame.
			// Initialize sets _lastFrameVisibility to false, so the first visible frame triggers
			// it.
			if (_lastFrameVisibility != isForegroundVisible)
			{
				if (isForegroundVisible)
				{
					ProgressBar.ForceUpdate();
				}

				_lastFrameVisibility = isForegroundVisible;
			}
		}
	}
}
