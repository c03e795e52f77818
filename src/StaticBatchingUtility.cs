/*
 * At Awake, prepares this hierarchy for Unity's static batching. Default mode hands the whole
 * hierarchy to UnityEngine.StaticBatchingUtility.Combine. FilterDynamic gathers only objects that
 * have a MeshFilter and combines them with this object as root. It skips subtrees rooted at
 * objects with Animation, Rigidbody, DestructibleObjScript, DontCombineMe or BillboardConstraint.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class StaticBatchingUtility : MonoBehaviour
{
    public enum StaticBatchingMode
    {
        Default,
        FilterDynamic
    }

    public StaticBatchingMode Mode = StaticBatchingMode.FilterDynamic;

    private void Awake()
    {

        switch (Mode)
        {
            case StaticBatchingMode.Default:
                // Fully qualified because this class has the same name as Unity's utility.
                UnityEngine.StaticBatchingUtility.Combine(gameObject);
                break;

            case StaticBatchingMode.FilterDynamic:
                var list = new List<GameObject>();
                GetMeshRendererInChild(list, transform);
                UnityEngine.StaticBatchingUtility.Combine(list.ToArray(), gameObject);
                break;
        }
    }

    private static void GetMeshRendererInChild(List<GameObject> list, Transform transform)
    {
		// The same skip rules as MeshCombiner, plus BillboardConstraint.
		if(transform.GetComponent<Animation>() || transform.GetComponent<Rigidbody>() || transform.GetComponent<DestructibleObjScript>() || transform.GetComponent<DontCombineMe>() || transform.GetComponent<BillboardConstraint>())
		{
			return;
		}

        var filter = transform.GetComponent<MeshFilter>();
        if (filter != null)
        {
            list.Add(filter.gameObject);
        }

	    for (int i = 0; i < transform.childCount; ++i)
        {
            GetMeshRendererInChild(list, transform.GetChild(i));
        }
    }
}
