/*
 * At level load, randomly keeps between MinAlive and MaxAlive of the Selection objects, destroys
 * the rest and then removes itself. Before each destruction it unlinks that object's waypoints and
 * records the waves of the parent LevelSettings whose before-start or after-end cover lies inside
 * it. ValidatePlayersDest then points those waves at a random PlayerCover among the survivors.
 */
using System.Collections.Generic;
using ArrayExtension;
using UnityEngine;

public class LevelPreActivator : MonoBehaviour
{
	public int MinAlive = 1;
	public int MaxAlive = 1;
	public GameObject[] Selection;

	private LevelSettings m_Settings;
	/// <summary>
	/// Waves whose MoveToBeforeStart (first set) or MoveToAfterEnd (second set) cover lies under a
	/// destroyed object.
	/// </summary>
	private HashSet<LevelWave> m_IndvalidWavesStart = new HashSet<LevelWave>();
	private HashSet<LevelWave> m_IndvalidWavesEnd = new HashSet<LevelWave>();

	void Awake()
	{
		m_Settings = GetComponentInParent<LevelSettings>();

		// With no more objects than MinAlive there is nothing to cull, and this early return
		// leaves the component in place.
		if (Selection.GetLength() <= MinAlive)
			return;

		// The int Range excludes its maximum, hence the +1: MinAlive 1 and MaxAlive 3 keep 1 to 3
		// objects.
		int count = Random.Range(MinAlive, MaxAlive + 1);

		List<GameObject> workList = new List<GameObject>(Selection);

		while (workList.Count > count)
		{
			int idx = Random.Range(0, workList.Count);
			GameObject go = workList[idx];
			// A null entry is dropped like a destroyed one, so it still counts toward the number
			// removed.
			if (go == null)
			{
				workList.RemoveAt(idx);
				continue;
			}

			CheckGOForBeingDestPlayerTarget(go);

			UnlinkWayPoints(go);

			// DestroyImmediate removes the object at once rather than at the end of the frame.
			DestroyImmediate(workList[idx]);
			workList.RemoveAt(idx);
		}
		ValidatePlayersDest(workList);

		Destroy(this);
	}

	private void UnlinkWayPoints(GameObject go)
	{
		List<WayPoint> all = new List<WayPoint>();
		all.AddRange(go.GetComponentsInChildren<WayPoint>());
		foreach (WayPoint wayPoint in all)
		{
			wayPoint.UnlinkAll();
		}
	}

	void ValidatePlayersDest(List<GameObject> workList)
	{
		if (m_IndvalidWavesEnd.Count == 0 && m_IndvalidWavesStart.Count == 0)
			return;
		List<PlayerCover> all = new List<PlayerCover>();
		foreach (GameObject gameObject in workList)
		{
			all.AddRange(gameObject.GetComponentsInChildren<PlayerCover>());
		}
		// With no cover among the survivors, the recorded waves are left as they are.
		if (all.Count == 0)
			return;
		foreach (LevelWave wave in m_IndvalidWavesEnd)
		{
			wave.MoveToAfterEnd = all[Random.Range(0, all.Count)];
		}
		foreach (LevelWave wave in m_IndvalidWavesStart)
		{
			wave.MoveToBeforeStart = all[Random.Range(0, all.Count)];
		}
	}

	private void CheckGOForBeingDestPlayerTarget(GameObject go)
	{
		if (m_Settings == null)
			return;
		List<PlayerCover> all = new List<PlayerCover>();
		all.AddRange(go.GetComponentsInChildren<PlayerCover>());
		foreach (PlayerCover cover in all)
		{
			foreach (LevelWave wave in m_Settings.Waves)
			{
				if (wave.MoveToBeforeStart == cover && !m_IndvalidWavesStart.Contains(wave))
					m_IndvalidWavesStart.Add(wave);
				if (wave.MoveToAfterEnd == cover && !m_IndvalidWavesEnd.Contains(wave))
					m_IndvalidWavesEnd.Add(wave);
			}
		}
	}
}
