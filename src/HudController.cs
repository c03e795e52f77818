/*
 * Drives the battle HUD by wiring the left and right cover buttons and four inventory slot widgets
 * to externally assigned actions. Each frame it refreshes the slots' cooldown fill, and it plays a
 * moving trail label when an item or a mercenary heal is granted. Initialize must run first. It
 * also resets state on level load and hooks the camera-override, icon-swap and item-giver
 * callbacks. HUD visibility is reference-counted through SetVisibleHud, so several callers can
 * hide it independently.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gui;
using Gui.Panels;
using UnityEngine;
using AckSystem;

[System.Serializable]
public class HudController
{
	public UIButton MoveToLeftCoverButton;
	public UIButton MoveToRightCoverButton;
	
	public GameObject InventoryItemParent;
	public GameObject InventoryItemPrefab;

	public TweenAlpha TrailLabelTweenAlpha;
	public TweenPosition TrailLabelTweenPosition;
	public TrailLabel ItemGetTrailLabel;

	public System.Action MoveToLeftCoverAction;
	public System.Action MoveToRightCoverAction;
	
	public System.Action<int> InventoryItemClickAction;

	/// <summary>
	/// Set by the icon-swap ack handler and cleared on both level cleanup and level load
	/// completion.
	/// </summary>
	public static bool UseInventoryAlternativeIcons = false;

	[HideInInspector]
	public readonly List<InventoryItemScript> InventoryItemList = new List<InventoryItemScript>();

    /// <summary>
    /// Objects currently asking for the HUD to be hidden; showing it again waits until this list
    /// empties.
    /// </summary>
    private ArrayList _refList = new ArrayList();
	
	public void Initialize()
	{
		// The lambda reads the action at click time, so MoveToLeftCoverAction may be assigned
		// after Initialize.
		MoveToLeftCoverButton.onClick.Add(new EventDelegate(() =>
		{
			MoveToLeftCoverAction();
		}));
		
		MoveToRightCoverButton.onClick.Add(new EventDelegate(() =>
		{
			MoveToRightCoverAction();
		}));
		
		// Creates exactly four slot widgets indexed 0 to 3, then repositions the grid once after
		// all are added.
		for (int i = 0; i < 4; ++i)
		{
			GameObject gameObject = NGUITools.AddChild(InventoryItemParent, InventoryItemPrefab);
			InventoryItemScript script = gameObject.GetComponent<InventoryItemScript>();
			script.Initialize(i);
			script.ClickAction = (index) => { InventoryItemClickAction(index); };
			InventoryItemList.Add(script);
		}
		
		InventoryItemParent.GetComponent<UIGrid>().Reposition();

		GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, 
			e => UseInventoryAlternativeIcons = false);

		GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global,
			e =>
			{
				UseInventoryAlternativeIcons = false;
				ResetTrailTweeners(false);
				InventoryItemList.ForEach(inventoryItem => inventoryItem.SetBlocked(false));
				// Clearing the hider list on level load drops hide requests left from the previous
				// level without changing the panel itself.
				_refList.Clear();
			});

		GameEvents.OnCameraOverride.Subscribe(GameEventFlag.Global, info =>
		{
			// Uses this controller as the hide key, so an override hides the HUD and ending it
			// removes that key.
			SetVisibleHud(this, !info.IsOvveride);
		});

		AckChangeItemIcon.InvokeAckAction = (ack) =>
		{
			HudController.UseInventoryAlternativeIcons = ack.Alternative;
			foreach (var item in InventoryItemList)
			{
				if (item.InventoryObject == null)
					continue;

			    var itemInfo = StaticData.Instance.ItemObjectData.GetItemObject(item.InventoryObject.ItemObject);
				var spriteName = itemInfo.SpriteName;

			    // Falls back to the normal sprite when no alternative sprite name is set.
			    if (ack.Alternative && !string.IsNullOrEmpty(itemInfo.AlternativeSpriteName))
					spriteName = itemInfo.AlternativeSpriteName;
	
				BaseGuiController.SetSpriteByHeight(item.ItemIconSprite, spriteName, true);
			}
		};

		LevelItemGiver.MercenaryHealAction = () =>
		{
			Vector3 targetPosition = Gui.GuiController.Instance.GetPanel<HudPanel>().BattlePersonInfoController.Grid.transform.position;
			SetItemGetLabel("surv\\heal_mercenary", targetPosition);
		};

	    LevelItemGiver.GetItemAction = (item, count) =>
	    {
			ItemObject itemInfo = StaticData.Instance.ItemObjectData.GetItemObject(item);

	        SetItemGetLabel(string.Format(
	            "{0} x{1}", Translator.Get(itemInfo.ItemNameKey), count), 
				InventoryItemParent.transform.position);
	    };
	}
	
	public void OnShow()
	{
		SetVisibleHud(this, true);
	}
	
	public void Update()
	{
		foreach (InventoryItemScript item in InventoryItemList)
		{
			if (item.IsEmpty)
				continue;

			var slotInfo = MainController.GameStates.Shop.ItemSlotInfo(item.InventoryObject.ItemObject.ToString());

		    var itemInfo = StaticData.Instance.ItemObjectData.GetItemObject(item.InventoryObject.ItemObject);

			// Fill runs from 0 to 1 and is full when LastUse is not positive; used 2 s ago with a
			// 4 s cooldown gives 0.5, clamped to 1 once the cooldown has passed.
			item.SetCooldownFactor(Mathf.Clamp01(slotInfo.LastUse > float.Epsilon ? (Time.time - slotInfo.LastUse) / itemInfo.CoolDown : 1f));
		}
	}
	
	/// <summary>
	/// Example: A and B hide the HUD; showing from A only removes A, and showing from B then
	/// empties the list and the panel is shown.
	/// </summary>
	public void SetVisibleHud(object objectRef, bool isVisible)
	{
        if (isVisible)
        {
            if (_refList.Count > 0)
            {
                if (_refList.Contains(objectRef))                   //если наш объект в листе, то удаляем из листа
                {
                    _refList.Remove(objectRef);
                    if (_refList.Count > 0)                     //если хоть кто-то еще есть в листе, то выходим из метода
                        return;
                }
                else
                    return;                               //если наш объект не в листе больше ничего не делаем
            }
        }
        else
        {
            if (!_refList.Contains(objectRef))            //если хотим скрыть худ, то добавляем в лист даже если объекта в нем еще нет
                _refList.Add(objectRef);
        }

        HudPanel panel = GuiController.Instance.GetPanel<HudPanel>();

        // Hiding always reaches the panel, even when the object was already in the list.
        panel.MarkVisible(isVisible,false);
	}
	
	public void SetVisibleMoveArrow(bool isVisibleLeftArrow, bool isVisibleRightArrow)
	{
		MoveToLeftCoverButton.gameObject.SetActive(isVisibleLeftArrow);
		MoveToRightCoverButton.gameObject.SetActive(isVisibleRightArrow);
	}
	
	public void SetInventoryItems(InventoryObject[] inventoryObjects)
	{
		int inventoryItemIndex = 0;
		int inventoryObjectsIndex = 0;
		
		// Objects not valid for the current game mode are skipped without using a slot, so valid
		// ones pack into the first slots; with [valid, invalid, valid], slots 0 and 1 are filled
		// and slots 2 and 3 get null.
		while (inventoryItemIndex < InventoryItemList.Count)
		{
			InventoryItemScript inventoryItem = InventoryItemList[inventoryItemIndex];

			if (inventoryObjectsIndex < inventoryObjects.Length)
			{
				if (!inventoryObjects[inventoryObjectsIndex].ItemObject.IsValidFor(MainController.IsNetworkGame))
				{
					inventoryObjectsIndex++;
					continue;
				}
				inventoryItem.Set(inventoryObjects[inventoryObjectsIndex]);
			}
			else
			{
				inventoryItem.Set(null);
			}
			
			inventoryObjectsIndex++;
			inventoryItemIndex++;
		}
	}

    public InventoryItemScript GetInventoryItemScript(ItemEnum item)
    {
        // SingleOrDefault returns null when no filled slot holds the item and throws if two filled
        // slots hold it.
        return InventoryItemList
            .Where(inventoryItem => !inventoryItem.IsEmpty)
            .SingleOrDefault(inventoryItem => inventoryItem.InventoryObject.ItemObject == item);
    }
	
	#region Test
	
	private void SetItemGetLabel(string text, Vector3 targetPosition)
	{
		// Stopping and rewinding first makes a label already in flight restart from the beginning
		// with the new text and target.
		ResetTrailTweeners(false);
		
		// The target is expressed relative to the label's own transform before it becomes the
		// position tween's end point.
		var newTargetPosition = ItemGetTrailLabel.Label.cachedTransform.InverseTransformPoint(targetPosition);

		TrailLabelTweenPosition.to = newTargetPosition;
		
		ItemGetTrailLabel.Label.text = Translator.Get(text);
		ItemGetTrailLabel.UpdateLabelParametrs();
		
		ResetTrailTweeners(true);
	}
	
	/// <summary>
	/// With false, both tweens are rewound and stopped; with true, they are rewound and start
	/// playing.
	/// </summary>
	private void ResetTrailTweeners(bool enable)
	{
		TrailLabelTweenPosition.ResetToBeginning();
		TrailLabelTweenPosition.enabled = enable;
		
		TrailLabelTweenAlpha.ResetToBeginning();
		TrailLabelTweenAlpha.enabled = enable;
	}
	
	#endregion
}
