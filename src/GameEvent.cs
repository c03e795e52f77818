using System.Collections.Generic;

/// <summary>
/// One subscription record. ID is unique per event only while the counter has not wrapped.
/// </summary>
public class GameEventSubscriber<T>
{
	public uint ID;
	public GameEventFlag Flags;
	public GameEventHandler<T> Callback;
}

/// <summary>
/// Typed event with an ordered subscriber list. Callbacks are stored as GameEventHandler&lt;T&gt;,
/// so casts from the base handler type happen at subscribe time.
/// </summary>
public class GameEvent<T> : IGameEvent where T : GameEvents.EventInfo
{
	// Монтонузуя счётчик
	private uint SUBSCRIBER_ID_COUNTER = 1;

	private List<GameEventSubscriber<T>> m_Subscribers = new List<GameEventSubscriber<T>>();

	// Уникальный номер события
	public uint EventID { get; private set; }

	/**
	 * @brief Конструктор. Создаёт событие и регистрирует его номер
	 * @param EventRegistration - указать, если необходимо назначать номер
	 */
	public GameEvent(bool EventRegistration = true)
	{
		if (EventRegistration)
		{
			GameEvents.EVENT_ID_COUNTER++;
			EventID = GameEvents.EVENT_ID_COUNTER;
			GameEvents.RegisterEvent(this);
		}
	}

	/**
	 * @brief Конструктор. Создаёт событие с заданным номером
	 * @param customID - Рассчитывает на то, что вы будете присваивать ID
	 */
	public GameEvent(uint customID)
	{
		EventID = customID;
	}

	#region OPERATORS


	/// <summary>
	/// Operator subscriptions always get the Battle lifetime, so they are dropped by a Battle
	/// cleanup.
	/// </summary>
	public static GameEvent<T> operator +(GameEvent<T> lhs, GameEventHandler<T> rhs)
	{
        lhs.Subscribe(GameEventFlag.Battle, rhs);
		return lhs;
	}

	public static GameEvent<T> operator -(GameEvent<T> lhs, GameEventHandler<T> rhs)
	{
		lhs.Unsubscribe(rhs);
		return lhs;
	}

	public static GameEvent<T> operator -(GameEvent<T> lhs, uint rhs)
	{
		lhs.Unsubscribe(rhs);
		return lhs;
	}

	#endregion

	/// <summary>
	/// Interface path for untyped subscribers. The cast to GameEventHandler&lt;T&gt; is checked at
	/// runtime and throws when the delegate types differ.
	/// </summary>
	uint IGameEvent.Subscribe(GameEventFlag Flags, GameEventHandler<GameEvents.EventInfo> Callback)
	{
		return Subscribe(Flags, (GameEventHandler<T>)Callback);
	}

	/**
	 * @brief Интерфейсной метод. Возвращает ID события
	 * @return ID
	 */
	public uint GetID()
	{
		return EventID;
	}

	/**
	 * @brief Вызывает событие
	 * Всем заинтересованным методам передаётся трубочник на данные, они не должны их портить
	 * @param args - аргументы события
	 */
	public void Invoke(T args)
	{
		// Every payload is stamped with this event's ID, including the shared ZeroInfo.
		args.EventID = EventID;
		var snapshot = m_Subscribers.ToArray();
		if (snapshot.Length > 0)
			for (int i = snapshot.Length - 1; i >= 0; i--)
			{
				if (!m_Subscribers.Contains(snapshot[i]))
					continue;
				if ((snapshot[i].Flags & GameEventFlag.OneCall) != 0) {
					// The callback runs before removal. If it throws, the OneCall entry stays
					// subscribed.
					snapshot[i].Callback(args);
					m_Subscribers.Remove(snapshot[i]);
				}
				else 
					snapshot[i].Callback(args);
			}
	}

	/**
	 * @brief Подписка на событие
	 * @param Callback - обработчик события
	 * @return Подписанный адрес
	 */
	public uint Subscribe(GameEventHandler<GameEvents.EventInfo> Callback)
	{
		return Subscribe(GameEventFlag.Global, (GameEventHandler<T>)Callback);
	}

	/**
	 * @brief Подписка на событие
	 * @param Flags - определяет критерии жизни подписчика
	 * @param Callback - обработчик события
	 * @return Подписанный адрес
	 */
	public uint Subscribe(GameEventFlag Flags, GameEventHandler<T> Callback)
	{
		// ID is taken before the increment, so the first subscriber gets 1.
		var s = new GameEventSubscriber<T>
		{
			ID = SUBSCRIBER_ID_COUNTER++,
			Flags = Flags,
			Callback = Callback,
		};

		// Wraps before uint.MaxValue is ever issued, so IDs run from 1 to uint.MaxValue - 1 and 0
		// never marks a real subscription.
		if (SUBSCRIBER_ID_COUNTER==uint.MaxValue)
			SUBSCRIBER_ID_COUNTER = 1;

		m_Subscribers.Add(s);
		return s.ID;
	}

	/**
	 * @brief Отписка от события
	 * @param s - подписанный адрес
	 */
	public void Unsubscribe(GameEventHandler<T> Callback)
	{
		// Removes every subscription with an equal delegate, including duplicates with different
		// flags.
		m_Subscribers.RemoveAll(c => c.Callback == Callback);
	}

	/**
	 * @brief Отписка от события
	 * @param s - подписанный адрес
	 */
	public void Unsubscribe(uint ID)
	{
		m_Subscribers.RemoveAll(c => c.ID == ID);
	}

	/**
	 * @brief Удаляет подписчиков в указанном разделе
	 * @param Flags - каких подписчиков?
	 */
	public void CleanUp(GameEventFlag Flags)
	{
		m_Subscribers.RemoveAll(c => (c.Flags & Flags) != 0);
	}

	public void Clear()
	{
		m_Subscribers.Clear();
	}
}
