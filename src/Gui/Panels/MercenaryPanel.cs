/*
 * Builds and drives a screen for browsing the armory's mercenary slots. Initialize spawns one
 * hidden model and one toggle per slot, two stat widgets and four gear objects, and wires the
 * buttons. Turning a toggle on, either directly or through the arrow buttons that switch toggles,
 * calls SelectMercenary, which swaps the visible model and calls UpdateInfo. UpdateInfo rewrites
 * the labels, price and lock panels from the selected slot and has each stat and gear widget
 * refresh through closures that read _selectedMercenary at that moment. The buy, activate and
 * rename actions change armory state and then call UpdateInfo again, which also runs whenever the
 * pre-show event fires.
 */
namespace Gui.Panels
{
	using UnityEngine;
	using Gui;
	using Gui.Mono;
	using System.Collections.Generic;
	using ArrayExtension;

	/// <summary>
	/// Mercenary panel.
	/// </summary>
	public class MercenaryPanel : BasePanel
	{
		/// <summary>
		/// The model observer parent.
		/// </summary>
		public GameObject ModelObserverParent;
		/// <summary>
		/// The left arrow button.
		/// </summary>
		public UIButton LeftArrowButton;
		/// <summary>
		/// The right arrow button.
		/// </summary>
		public UIButton RightArrowButton;

		// BIO
		/// <summary>
		/// The meracenary toggle parent.
		/// </summary>
		public GameObject MeracenaryToggleParent;
		/// <summary>
		/// The mercenary name label.
		/// </summary>
		public UILabel MercenaryNameLabel;
		/// <summary>
		/// The rename button.
		/// </summary>
		public UIButton RenameButton;
		/// <summary>
		/// The mercenary weapon type sprite.
		/// </summary>
		public UISprite MercenaryWeaponTypeSprite;
		/// <summary>
		/// The mercenary level label.
		/// </summary>
		public UILabel MercenaryLevelLabel;
		/// <summary>
		/// The mercenary exp progress bar.
		/// </summary>
		public UIProgressBar MercenaryExpProgressBar;
		/// <summary>
		/// The mercenary texture.
		/// </summary>
		public UITexture MercenaryTexture;
		/// <summary>
		/// The activate button.
		/// </summary>
		public UIButton ActivateButton;
		/// <summary>
		/// The activate button label.
		/// </summary>
		public UILabel ActivateButtonLabel;
		/// <summary>
		/// The activate lock panel.
		/// </summary>
		public GameObject ActivateLockPanel;
		/// <summary>
		/// The buy button.
		/// </summary>
		public UIButton BuyButton;
		/// <summary>
		/// The centered grid.
		/// </summary>
		public CenteredGrid CenteredGrid;
		/// <summary>
		/// The action label.
		/// </summary>
		public UILabel ActionLabel;
		/// <summary>
		/// The type of the money.
		/// </summary>
		public UISprite MoneyTypeSprite;
		/// <summary>
		/// The cost label.
		/// </summary>
		public UILabel CostLabel;
		/// <summary>
		/// The buy lock panel.
		/// </summary>
		public GameObject BuyLockPanel;
		/// <summary>
		/// The lock label.
		/// </summary>
		public UILabel LockLabel;
		/// <summary>
		/// The description label.
		/// </summary>
		public UILabel DescriptionLabel;
		/// <summary>
		/// The stat parent.
		/// </summary>
		public GameObject StatParent;
		/// <summary>
		/// The gear parent.
		/// </summary>
		public GameObject GearParent;
		
		/// <summary>
		/// The current slot, or null until a toggle first selects one; every closure created in
		/// Initialize reads this field when it runs rather than when it is made.
		/// </summary>
		private ArmorySlotMercenary _selectedMercenary;
		/// <summary>
		/// One model per slot, all kept alive; selecting a slot only hides the old model and shows
		/// the new one.
		/// </summary>
		private Dictionary<ArmorySlotMercenary, ModelObserverScript> _mercenaryModelDictionary = new Dictionary<ArmorySlotMercenary, ModelObserverScript>();
		/// <summary>
		/// Holds the toggles in slot order, so a list index here matches the index in the array
		/// from GetMercenarySlots.
		/// </summary>
		private List<ModeToggle> _mercenaryToggleList = new List<ModeToggle>();
		private List<StatWidget> _statList = new List<StatWidget>();
		private List<GearObject> _gearObjectList = new List<GearObject>();
		
		private GuiDragController _dragController;
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			
			AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());
			
			ArmorySlotMercenary[] mercenaryList = Armory.Instance.GetMercenarySlots();
			
			mercenaryList.ForEach(mercenary =>
		                      {
				// Each model is parented under ModelObserverParent, set up with the slot's default
				// weapon and hidden until its slot is selected.
				ModelObserverScript model = NGUITools.AddChild<ModelObserverScript>(this.ModelObserverParent, mercenary.MercenaryTemplate.TownPrefab);
				model.Initialize();
				model.TownCharacterController.SetWeapon(mercenary.GetDefaultWeaponInfoContainer());
				model.SetActive(false);
				
				_mercenaryModelDictionary.Add(mercenary, model);
			});
			
			// Every toggle shares this group, so turning one on switches the others off.
			int groupId = 1;
			for(int i=0;i<mercenaryList.Length;++i)
			{
				ArmorySlotMercenary mercenary = mercenaryList[i];
				
				// The first toggle starts active, and its callback sets the initial selection; the
				// lock function always returns false, so no toggle is ever locked.
				this.CreateMercenaryToggle(mercenary, groupId, i==0, value =>
		       {
					if(value)
					{
						SelectMercenary(mercenary);
					}
				}, () => false);
			}
			
			MeracenaryToggleParent.GetComponent<BaseGrid>().Reposition();
			
			// Both stats show 0 while nothing is selected; otherwise they are read from the armory
			// for the selected template's owner type.
			CreateStatWidget("icon_stat_heart", () =>
			                 {
				return _selectedMercenary ? Armory.Instance.GetHealth(_selectedMercenary.MercenaryTemplate.ArmorOwnerType) : 0;
			});
			CreateStatWidget("icon_stat_shield", () =>
			                 {
				return _selectedMercenary ? Armory.Instance.GetArmor(_selectedMercenary.MercenaryTemplate.ArmorOwnerType) : 0;
			});
			
			StatParent.GetComponent<UIGrid>().Reposition();
			
			for(int i=0;i<4;++i)
			{
				// The copy gives each closure its own slot number; capturing i directly would
				// leave all four reading its final value, 4.
				int index = i;
				this.CreateGearObject(() =>
				                      {
					// With no selection the owner type is UNKNOWN, and a slot index past the end
					// of the returned array yields null, so a gear object can be empty.
					StatsOwnerType statsOwnerType = _selectedMercenary != null ? _selectedMercenary.MercenaryTemplate.ArmorOwnerType : StatsOwnerType.UNKNOWN;
					ArmorySlotArmor[] armorSlots = Armory.Instance.GetArmorSlots(statsOwnerType);
					ArmorySlotArmor armorSlot = armorSlots.Length > index ? armorSlots[index] : null;
					return armorSlot;
				});
			}
			
			GearParent.GetComponent<UIGrid>().Reposition();
			
			RenameButton.onClick.Add(new EventDelegate(() =>
			                                           {
				RenamePanel renamePanel = BaseGuiController.GetPanel<RenamePanel>();
				// The rename panel starts from the current name and writes the new one straight
				// back to the slot.
				renamePanel.Show("rename\\mercenary", x => _selectedMercenary.Name = x, _selectedMercenary.Name);
				// The one-call subscription refreshes the labels after this rename only, and only
				// if the panel is still visible.
				renamePanel.PreHideEvent.Subscribe(GameEventFlag.OneCall, info =>
				                                   {
					if(this.IsVisible)
					{
						UpdateInfo();
					}
				});
			}));
			
			this.LeftArrowButton.onClick.Add(new EventDelegate(() =>
			                                                   {
				this.SelectMercenary(-1);
			}));
			this.RightArrowButton.onClick.Add(new EventDelegate(() =>
			                                                    {
				this.SelectMercenary(1);
			}));
			
			this.BuyButton.onClick.Add(new EventDelegate(() =>
			                                             {
				if(_selectedMercenary == null)
				{
					return;
				}
				
				// Buying is attempted only for a slot that has not been bought yet.
				if(_selectedMercenary.IsBuyed())
				{
				}
				else
				{
					Armory.Instance.BuySlot(_selectedMercenary, (result, priceType, slot) =>
                                  {
						ArmoryOpResultExtensio.Feedback(result, SoundSample.BuyMercenaryVoice, SoundSample.DefaultError, priceType);
						// The error panel receives the slot's first sell price, which is the same
						// price UpdateInfo displays.
						NotEnoughMoneyPanel.Error(result, priceType, _selectedMercenary.GetSellPrices()[0].Price);
						UpdateInfo();
					});
				}
			}));
			
			this.ActivateButton.onClick.Add(new EventDelegate(() =>
			                                                  {
				// Activation can only be toggled on a bought slot; the new state is the inverse of
				// the armory's current state.
				if(_selectedMercenary == null || !_selectedMercenary.IsBuyed())
				{
					return;
				}
				
				Armory.Instance.SetMercenaryActiveState(_selectedMercenary, !Armory.Instance.GetMercenaryActiveState(_selectedMercenary));
				UpdateInfo();
			}));
			
			_dragController = MercenaryTexture.gameObject.AddComponent<GuiDragController>();
			// Drag deltas rotate the model of whichever slot is selected at the time of the drag.
			_dragController.Initialize(delta =>
			                           {
				ModelObserverScript model = _mercenaryModelDictionary[_selectedMercenary];
				model.Rotate(delta);
			});
			
			this.PreShowEvent.Subscribe(GameEventFlag.Global, info =>
			                            {
				TopPanel topPanel = BaseGuiController.GetPanel<TopPanel>();
				// The panel registers itself on the top panel's stack each time it is about to be
				// shown, and then refreshes.
				topPanel.AddPanelToStack(this);
				this.UpdateInfo();
			});
		}
		
		private void CreateMercenaryToggle(ArmorySlotMercenary mercenary, int toggleGroup, bool isStartActive, System.Action<bool> toggleChangeCallback, System.Func<bool> getLockFunc, System.Func<string> getLockMesFunc = null)
		{
			ModeToggle toggle = NGUITools.AddChild<ModeToggle>(MeracenaryToggleParent, GuiController.Instance.GuiPrefabHolder.ModeToggle.gameObject);
			// The toggle's label comes from the template's name key, and its caption stays empty.
			toggle.Initialize(new ModeToggle.ModeToggleInitializeParams(mercenary.MercenaryTemplate.NameKey, string.Empty, BaseGuiController.DefaultModeToggleColor, toggleGroup, isStartActive, toggleChangeCallback, getLockFunc, getLockMesFunc));
			
			_mercenaryToggleList.Add(toggle);
		}
		
		private void CreateStatWidget(string spriteName, System.Func<int> getValueFunc)
		{
			StatWidget statWidget = NGUITools.AddChild<StatWidget>(StatParent, GuiController.Instance.GuiPrefabHolder.StatWidget.gameObject);
			statWidget.Initialize(new StatWidget.StatWidgetInitializeParams(spriteName, getValueFunc));
			_statList.Add(statWidget);
		}
		
		private void CreateGearObject(System.Func<ArmorySlotArmor> getArmorSlotFunc)
		{
			GearObject gearObject = NGUITools.AddChild<GearObject>(GearParent, GuiController.Instance.GuiPrefabHolder.GearObject.gameObject);
			gearObject.Initialize(new GearObject.GearObjectInitializeParams(getArmorSlotFunc));
			_gearObjectList.Add(gearObject);
		}
		
		private void SelectMercenary(ArmorySlotMercenary mercenary)
		{
			// The previous model is hidden first, so no more than one model is visible at a time.
			if(_selectedMercenary != null)
			{
				_mercenaryModelDictionary[_selectedMercenary].SetActive(false);
			}
			
			_selectedMercenary = mercenary;
			_mercenaryModelDictionary[_selectedMercenary].SetActive(true);
			
			UpdateInfo();
		}
		
		/// <summary>
		/// Updates the info.
		/// </summary>
		public void UpdateInfo()
		{
			// Does nothing until a slot is selected.
			if(_selectedMercenary == null)
			{
				return;
			}
			
			MercenaryNameLabel.text = _selectedMercenary.Name;
			BaseGuiController.SetWeaponType(MercenaryWeaponTypeSprite, _selectedMercenary.MercenaryTemplate.DefaultWeapon.WeaponType, true);
			MercenaryLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), 1);
			MercenaryExpProgressBar.value = 0.0f;
			
			string actionKey = string.Empty;
			// GOLD and 0 are the defaults that a bought slot keeps; only an unbought slot takes
			// its type and price from its first sell price.
			ArmoryPriceType priceType = ArmoryPriceType.GOLD;
			int price = 0;
			if(_selectedMercenary.IsBuyed())
			{
				actionKey = "menu\\upgrade";
				price = 0;
			}
			else
			{
				actionKey = "comrades\\hire";
				ShopSlotPricePair slotCostPair = _selectedMercenary.GetSellPrices()[0];
				priceType = slotCostPair.PriceType;
				price = slotCostPair.Price;
			}
			
			// Renaming is possible only for a bought slot.
			RenameButton.enabled = _selectedMercenary.IsBuyed();
			ActionLabel.text = Translator.Get(actionKey);
			
			BaseGuiController.SetMoneyType(MoneyTypeSprite, priceType, true);
			CostLabel.text = price.ToString();
			
			// The grid is repositioned after the action text, money sprite and cost change,
			// because their widths may have changed.
			CenteredGrid.Reposition();
			
			string activateActionKey = Armory.Instance.GetMercenaryActiveState(_selectedMercenary) ? "comrades\\deactivate" : "comrades\\activate";
			ActivateButtonLabel.text = Translator.Get(activateActionKey);
			// The activate lock panel covers unbought slots, and the buy lock panel covers slots
			// that are not unlocked, with LockLabel showing the required level.
			ActivateLockPanel.gameObject.SetActive(!_selectedMercenary.IsBuyed());
			
			BuyLockPanel.gameObject.SetActive(!_selectedMercenary.IsUnlocked());
			
			LockLabel.text = _selectedMercenary.GetLevelRequired().ToString();
			
			DescriptionLabel.text = Translator.Get(_selectedMercenary.MercenaryTemplate.BiographyTextKey);
			
			// These widgets fetch fresh values through the functions supplied in Initialize.
			_statList.ForEach(stat => stat.UpdateInfo());
			_gearObjectList.ForEach(gear => gear.UpdateInfo());
		}
		
		private void SelectMercenary(int offset)
		{
			// With nothing selected, turning on the first toggle makes its callback perform the
			// selection.
			if(_selectedMercenary == null)
			{
				_mercenaryToggleList[0].Toggle.value = true;
				return;
			}
			
			int index = 0;
			// The last toggle whose value is on gives the current index; if none is on, the index
			// stays 0.
			for(int i=0;i<_mercenaryToggleList.Count;++i)
			{
				if(_mercenaryToggleList[i].Toggle.value)
				{
					index = i;
				}
			}
			
			// The index wraps around for steps of one: with 3 toggles, 0 - 1 becomes 2 and 2 + 1
			// becomes 0.
			index += offset;
			if(index < 0)
			{
				index = _mercenaryToggleList.Count - 1;
			}
			else if(index >= _mercenaryToggleList.Count)
			{
				index = 0;
			}
			
			// Turning the target toggle on fires its callback, which calls SelectMercenary with
			// that slot.
			_mercenaryToggleList[index].Toggle.value = true;
		}
	}
}
