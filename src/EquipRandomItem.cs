using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Example script showing how to use the inventory system to equip a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	/// <summary>
	/// Equip a random item.
	/// </summary>

	void OnClick ()
	{
		if (equipment == null)
			return;

		// Only the first database is drawn from, and id is the list index.
		List<InvBaseItem> lbi = InvDatabase.list[0].items;
		if (lbi.Count == 0) return;

		// Integer Random.Range excludes 12, giving quality 0 to 11.
		int maxQuality = 12;
		int id = Random.Range(0, lbi.Count);
		InvBaseItem bi = lbi[id];

		InvGameItem item = new InvGameItem(id, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
