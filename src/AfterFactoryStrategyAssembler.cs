/// <summary>
/// Delegate that takes a holder GameObject and returns an IAIStrategyTemplate.
/// </summary>
public delegate IAIStrategyTemplate SpawnCallback(UnityEngine.GameObject Holder);
