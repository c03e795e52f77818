/*
 * Shows an icon with a number. Initialize sets the sprite scaled by height and does a first
 * refresh. Each UpdateInfo then pulls a fresh value from the supplied function and re-centres the
 * grid, because the label width may change.
 */
using System;
using UnityEngine;

namespace Gui.Mono
{
	public class StatWidget : BasePanelObject<StatWidget.StatWidgetInitializeParams>
	{
		public class StatWidgetInitializeParams : BasePanelObjectInitializeParams
		{
		    public string SpriteName;
			public Func<int> GetValueFunc;

			public StatWidgetInitializeParams(string spriteName,Func<int> getValueFunc)
			{
			    SpriteName = spriteName;
				GetValueFunc = getValueFunc;
			}
		}

		public UISprite IconSprite;
		public UILabel ValueLabel;
		public CenteredGrid Grid;

		public override void Initialize(StatWidgetInitializeParams initializeParams)
		{
			base.Initialize(initializeParams);

			BaseGuiController.SetSpriteByHeight(IconSprite, InitParams.SpriteName, true);

            UpdateInfo();
		}

		public void UpdateInfo()
		{
			ValueLabel.text = InitParams.GetValueFunc().ToString();
			
			Grid.Reposition();
		}
	}
}
