using System;
using System.Collections.Generic;
using System.Linq;
using Gui;
using UnityEngine;

/// <summary>
/// HUD row of the battle bonuses in effect: one icon per bonus type with its seconds left, added
/// and removed by the bonus events. One-time bonuses have no duration and are not shown.
/// </summary>
[Serializable]
public class BonusInfoController
{
	public UIGrid Grid;
	/// <summary>
	/// Icon UISprite on its root, time UILabel below it.
	/// </summary>
	public GameObject BonusInfoPrefab;
	/// <summary>
	/// Icon sprite name for each BonusType, indexed by its value.
	/// </summary>
	public string[] BonusSpriteNames;

	private readonly Dictionary<BonusType, BonusActive> _activeBonuses = new Dictionary<BonusType, BonusActive>();
	/// <summary>
	/// Made on a type's first bonus and only hidden afterwards.
	/// </summary>
	private readonly Dictionary<BonusType, GameObject> _widgets = new Dictionary<BonusType, GameObject>();

	public void Initialize()
	{
		GameEvents.OnBattleBonusAdd.Subscribe(GameEventFlag.Global, info =>
		{
			if (info.ActiveLink == null)
				return;
			BonusType type = info.Settings.Type;
			GameObject widget;
			if (!_widgets.TryGetValue(type, out widget))
			{
				widget = NGUITools.AddChild(Grid.gameObject, BonusInfoPrefab);
				BaseGuiController.SetSpriteByHeight(widget.GetComponent<UISprite>(), BonusSpriteNames[(int)type]);
				_widgets.Add(type, widget);
			}
			// A repeated bonus brings the same record with a later cancel time.
			_activeBonuses[type] = info.ActiveLink;
			widget.SetActive(true);
			Grid.Reposition();
		});
		GameEvents.OnBattleBonusRemove.Subscribe(GameEventFlag.Global, info => Remove(info.Settings.Type));
		GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, e => _activeBonuses.Keys.ToList().ForEach(Remove));
	}

	public void OnShow()
	{
		Grid.Reposition();
		Update();
	}

	public void Update()
	{
		foreach (KeyValuePair<BonusType, BonusActive> bonus in _activeBonuses)
		{
			_widgets[bonus.Key].GetComponentInChildren<UILabel>().text = Mathf.CeilToInt(Mathf.Max(0f, bonus.Value.CancelTime - Time.time)).ToString();
		}
	}

	private void Remove(BonusType type)
	{
		if (!_activeBonuses.Remove(type))
			return;
		_widgets[type].SetActive(false);
		Grid.Reposition();
	}
}
