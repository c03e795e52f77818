/// <summary>
/// Names the ways an Ack is activated, from level start to trigger.
/// </summary>
public enum AckActivationType
{
	ByLevelStart,
	ByWaveEnd,
	BySpawn,
	ByKill,
	ByWayPointEnter,
	ByAckFinish,
	ByTrigger
}
