/*
 * Fills in and shows the end-of-battle summary: objective marks, an experience bar, the score and
 * the reward amounts. Initialize builds one pooled reward widget per entry in _priceTypes and
 * wires the exit, objective-hint and mouse-unlock handlers. ShowRewards must then run for each
 * battle. It fills the pool, stores the level name that the objective hints read later, and makes
 * the panel visible only after the reward's TauntLength has passed.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

#endregion

namespace Gui.Panels
{
	public class BattleRewardPanel : BasePanel
	{
		public ObjectiveInfo[] ObjectiveInfos;
		public UILabel CurrentLevelLabel;
		public UILabel NextLevelLabel;
		public UIProgressBar ExpProgressBar;
		public UILabel ScoreLabel;
		public GameObject RewardParent;

		public UIButton Button;

		public Action ExitAction;

		private readonly List<RewardObject> _rewardObjectList = new List<RewardObject>();

		/// <summary>
		/// Display order of the rewards; its length also sets how many reward widgets Initialize
		/// creates.
		/// </summary>
		private readonly ArmoryPriceType[] _priceTypes =
		{
			ArmoryPriceType.EXPERIENCE,
			ArmoryPriceType.GOLD,
			ArmoryPriceType.DIAMONDS,
			ArmoryPriceType.VALOR,

			ArmoryPriceType.ARM_M1,
			ArmoryPriceType.ARM_M2,
			ArmoryPriceType.ARM_M3,
			ArmoryPriceType.ARM_M4,
			ArmoryPriceType.ARM_P1,
			ArmoryPriceType.ARM_P2,
			ArmoryPriceType.ARM_P3,
			ArmoryPriceType.ARM_P4,
		};

		private string _levelName;

		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();

			// Exit runs in three steps: register a one-shot handler for when the fade finishes
			// showing, play the button animation, then start the fade. ExitAction therefore runs
			// only once the screen is covered.
			Button.onClick.Add(new EventDelegate(() =>
			{
				var fadePanel = BaseGuiController.GetPanel<FadePanel>();
				fadePanel.PostShowEvent.Subscribe(GameEventFlag.OneCall,
					info =>
					{
						ExitAction();
					});

				BaseGuiController.PlayButtonAnimation(Button,
					() =>
					{
						fadePanel.MarkVisible(true, true);
					});
			}));

			// The pool has exactly one widget per price type, so ShowRewards can never index past
			// its end.
			for (int i = 0; i < _priceTypes.Length; ++i)
				CreateRewardObject();

			RewardParent.GetComponent<UIGrid>().Reposition();

			for (int i = 0; i < ObjectiveInfos.Length; ++i)
			{
				ObjectiveInfo objectiveInfo = ObjectiveInfos[i];
				// Copies i into a fresh local so each closure keeps its own objective index
				// instead of sharing the loop variable.
				int          index         = i;
				objectiveInfo.Button.onClick.Add(new EventDelegate(() =>
				{
					BaseGuiController.GetPanel<HintPanel>().Show(GetObjectiveText(index), 2f);
				}));
			}

			PostShowEvent.Subscribe(GameEventFlag.Global, info => MainController.MouseLock = false);
		}

		#endregion

		public void ShowRewards(GameEvents.RewardInfo rewardInfo)
		{
			_levelName = rewardInfo.Name;
			var ms = MainController.GameStates;

			LevelStatistics levelStats = ms.Levels.Info(rewardInfo.Name).Stats;

			LevelObjectDescriptor levelObject = StaticData.Instance.LevelObjectData.GetLevelObjectByLevelName(rewardInfo.Name);
			for (int i = 0; i < ObjectiveInfos.Length; ++i)
			{
				ObjectiveInfo objective = ObjectiveInfos[i];
				// Slots beyond the level's objective count are hidden. FinishedObjectives is read
				// by the same slot index.
				if (i < levelObject.Objectives.Length)
				{
					objective.Sprite.gameObject.SetActive(true);
					bool complite = levelStats.FinishedObjectives[i];
					BaseGuiController.SetCompliteObjective(objective.Sprite, complite);
				}
				else
					objective.Sprite.gameObject.SetActive(false);
			}

			// Subtracting this battle's experience gain gives the amount before the reward, so the
			// bar starts from where the player was.
			int currentExp = ms.Player.Funds[ArmoryPriceType.EXPERIENCE] - rewardInfo.DeltaReward[ArmoryPriceType.EXPERIENCE];
			ushort currentLevel = StaticData.Instance.ExpTableData.GetLevel(currentExp);
			int myExpForCurrentLevel = StaticData.Instance.ExpTableData.GetExp(currentLevel);
			int maxExpForCurrentLevel = StaticData.Instance.ExpTableData.GetExp(currentLevel + 1);

			CurrentLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), currentLevel);
			NextLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), currentLevel + 1);
			// The fraction of the way from this level's threshold to the next. For example, with
			// thresholds 100 and 200 and 150 experience, it is 50/100 = 0.5.
			ExpProgressBar.value = (float) (currentExp - myExpForCurrentLevel) / (maxExpForCurrentLevel - myExpForCurrentLevel);
			// Animates from the pre-reward experience to the current total, finishing 1.5 s after
			// the panel appears.
			TweenValueChange.TweenExpValue(ExpProgressBar, CurrentLevelLabel, NextLevelLabel, currentExp, ms.Player.Funds[ArmoryPriceType.EXPERIENCE], rewardInfo.TauntLength + 1.5f);

			ScoreLabel.text = rewardInfo.CurrentLevelStatistics.Scores.ToString();

			_rewardObjectList.ForEach(info => info.SetActive(false));

			// Rewards with no positive gain are skipped without using a widget, so the shown
			// rewards sit packed at the front of the pool in _priceTypes order.
			int number = 0;
			foreach (ArmoryPriceType priceType in _priceTypes)
				if (ShowReward(_rewardObjectList[number], rewardInfo.DeltaReward[priceType], priceType))
					++number;

			BaseGuiController.StartCoroutine(Delay(rewardInfo.TauntLength, () =>
			{
				MarkVisible(true);
			}));

			// Runs just after the panel becomes visible, so the grid is laid out again after this
			// call has activated its reward widgets.
			BaseGuiController.StartCoroutine(Delay(rewardInfo.TauntLength + 0.05f, () =>
			{
				RewardParent.GetComponent<UIGrid>().Reposition();
			}));
		}

		private bool ShowReward(RewardObject rewardObject, int delta, ArmoryPriceType type)
		{
			if (delta <= 0)
				return false;

			rewardObject.SetReward(type, delta);

			return true;
		}

		private IEnumerator Delay(float delay, Action callback)
		{
			// WaitForSeconds counts scaled game time.
			yield return new WaitForSeconds(delay);

			callback();
		}

#region Reward Object

		private void CreateRewardObject()
		{
			var rewardObject = NGUITools.AddChild<RewardObject>(RewardParent,
				GuiController.Instance.GuiPrefabHolder.RewardObject.gameObject);
			rewardObject.Initialize(new RewardObject.RewardObjectInitializeParams());
			rewardObject.SetActive(false);
			_rewardObjectList.Add(rewardObject);
		}

#endregion

		private string GetObjectiveText(int index)
		{
			LevelObjectDescriptor levelObject = StaticData.Instance.LevelObjectData.GetLevelObjectByLevelName(_levelName);
			// Returns an empty hint for an index past the level's objectives.
			if (index >= levelObject.Objectives.Length)
				return string.Empty;
			LevelObjectiveDescriptor objective = levelObject.Objectives[index];
			return objective.GetDescription();
		}

	}

#region Objective

	/// <summary>
	/// Serializable so the ObjectiveInfos array can be filled in the Unity inspector.
	/// </summary>
	[Serializable]
	public class ObjectiveInfo
	{
		public UISprite Sprite;
		public UIButton Button;
	}

#endregion
}
