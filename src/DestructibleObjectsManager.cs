/*
 * Keeps a static registry of DestructibleObjScript instances in an array of slots that can hold
 * null, and grows that array by doubling. Registering or unregistering an object that carries an
 * IMarkerComponent also registers or unregisters a marker through GameEvents. Register and
 * Unregister check membership first, so repeated calls have no effect. Removal nulls the slot
 * instead of compacting the array, later additions reuse the first null slot, and the queries skip
 * null slots.
 */
using System;
using System.Linq;
using ArrayExtension;

public static class DestructibleObjectsManager 
{
	private const int ARRAY_SIZE = 40;
	private const float GROW_FACTOR = 2.0f;

	private static DestructibleObjScript[] m_Objects = new DestructibleObjScript[ARRAY_SIZE];
	private static int m_ObjectsCount = 0;

	public static void Register(DestructibleObjScript Object)
	{
		// Contains scans the whole array, so a second Register of the same object sends no second
		// marker.
		if (m_Objects.Contains(Object))
			return;

		++m_ObjectsCount;

		var marker = Object.GetComponent<IMarkerComponent>();
		if (marker != null)
		{
			GameEvents.RegisterMarker(new GameEvents.MarkerEventInfo(marker));
		}

		AddItemToArray(ref m_Objects, Object);
	}

	public static void Unregister(DestructibleObjScript Object)
	{
		if (!m_Objects.Contains(Object))
			return;

		--m_ObjectsCount;

		var marker = Object.GetComponent<IMarkerComponent>();
		if (marker != null)
		{
			GameEvents.UnregisterMarker(new GameEvents.MarkerEventInfo(marker));
		}

		DelItemFromArray(m_Objects, Object);
	}

	public static void RegisterAll()
	{
		var All = UnityEngine.Object.FindObjectsOfType<DestructibleObjScript>();
		if (All == null) return;

		All.ForEach((obj) => Register(obj));
	}

	public static void UnregisterAll()
	{
		m_ObjectsCount = 0;
		m_Objects.ForEachNotNull(
			ForEach: (obj) => Unregister(obj)
		);
	}

	public static DestructibleObjScript[] FilterObjects(Predicate<DestructibleObjScript> predicate)
	{
		return m_Objects.FilterNotNull(predicate);
	}

	public static int GetElementsOfWaveCount(int waveIndex)
	{
		// waveIndex is compared against ElementOfWave minus one, so wave index 0 counts objects
		// whose ElementOfWave is 1.
		return m_Objects.CountNotNull(obj => obj.ElementOfWave == waveIndex + 1);
	}

	private static void AddItemToArray(ref DestructibleObjScript[] array, DestructibleObjScript item)
	{
		// ReplaceFirst fills the first null slot. When none is found, the array grows by
		// GROW_FACTOR (40 to 80, then 160) and the insert is retried.
		if (!array.ReplaceFirst(null, item))
		{
			array	= array.Resize((int)(array.Length * GROW_FACTOR));
			array.ReplaceFirst(null, item);
		}
	}

	private static void DelItemFromArray(DestructibleObjScript[] array, DestructibleObjScript item)
	{
		// The entry is replaced by a null hole rather than shifted out, which is why the queries
		// use the NotNull helpers and AddItemToArray reuses holes.
		array.ReplaceFirst(item, null);
	}
}
