/*
 * Serialized setup of one wave: which wave follows, covers to move the player to before start and
 * after end, delays, and whether to wait for every enemy to die. Index and HaveWaveSelector are
 * runtime only.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class LevelWave
{
	[NonSerialized]
	public int Index;
	[NonSerialized]
	public bool HaveWaveSelector;
	public LevelWaveNextEnum NextType;
	public int NextCustomWave;

	public PlayerCover MoveToBeforeStart;
	public float StartDelay;
	public float FinishDelay;

	public bool WaitUntillAllDie;
	public PlayerCover MoveToAfterEnd;
}
