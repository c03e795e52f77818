using System;
using System.Collections.Generic;
using System.Linq;
using Gui;
using UnityEngine;

/// <summary>
/// HUD strip of the mercenaries fighting beside the player: one avatar with a health bar per
/// mercenary attached this level. The strip is cleared as the next level starts, so the results
/// of the last one can still count the mercenaries.
/// </summary>
[Serializable]
public class BattlePersonInfoController
{
	public class Person
	{
		public ArmorySlotMercenary Slot;
		public AICharacterController Ally;
		public GameObject Widget;
	}

	public UIGrid Grid;
	/// <summary>
	/// Avatar UISprite on its root, health UIProgressBar below it.
	/// </summary>
	public GameObject PersonInfoPrefab;

	private readonly List<Person> _persons = new List<Person>();

	public void Initialize()
	{
		GameEvents.OnLevelInit.Subscribe(GameEventFlag.Global, e =>
		{
			_persons.ForEach(person => UnityEngine.Object.Destroy(person.Widget));
			_persons.Clear();
		});
	}

	/// <summary>
	/// A mercenary spawned again keeps its entry, so each one counts once per level.
	/// </summary>
	public void Attach(AICharacterController body, ArmorySlotMercenary slot)
	{
		Person person = _persons.Find(p => p.Slot == slot);
		if (person == null)
		{
			person = new Person { Slot = slot, Widget = NGUITools.AddChild(Grid.gameObject, PersonInfoPrefab) };
			BaseGuiController.SetAvatar(person.Widget.GetComponent<UISprite>(), slot);
			_persons.Add(person);
			Grid.Reposition();
		}
		person.Ally = body;
		body.OnHealthChanged.Subscribe(GameEventFlag.Battle, e => UpdateHealth(person));
		UpdateHealth(person);
	}

	public int Count()
	{
		return _persons.Count;
	}

	public int DeadCount()
	{
		return _persons.Count(IsDead);
	}

	public void Foreach(Action<Person> action)
	{
		_persons.ForEach(action);
	}

	private static bool IsDead(Person person)
	{
		return !person.Ally || person.Ally.CharacteristicsController.IsDead;
	}

	private void UpdateHealth(Person person)
	{
		person.Widget.GetComponentInChildren<UIProgressBar>(true).value = IsDead(person) ? 0f : person.Ally.CharacteristicsController.HealthFactor;
	}
}
