/*
 * At Awake, collects mesh filters in this hierarchy and groups each submesh by its shared
 * material. It then builds one child object per material that holds the merged mesh, and
 * deactivates the sources. Subtrees rooted at objects with Animation, Rigidbody,
 * DestructibleObjScript or DontCombineMe are left alone. Vertices are baked into world space; each
 * new object starts at the world origin, and parenting keeps that world pose, so the geometry
 * stays in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
	public bool UseLightProbes = true;

	private void Awake()
	{
	    var allMeshFilter = new List<MeshFilter>();
		// Get all mesh renderers in parent child hierarchy
        GetMeshRendererInChild(allMeshFilter, transform);

        // Group all the meshes by material instance
	    var combineInfos = new Dictionary<Material, CombineInfo>();

	    foreach (var filter in allMeshFilter)
	    {
	        CombineInfo info;
	        var render = filter.GetComponent<MeshRenderer>();
	        // Material slot i contributes submesh i, so a renderer with two materials adds to two
	        // groups. Filters sharing the same material instance end up in the same merged mesh.
	        for (int i = 0; i < render.sharedMaterials.Length; i++)
	        {
	            var mat = render.sharedMaterials[i];
	            if (combineInfos.TryGetValue(mat, out info))
	            {
	                info.AddInstance(filter, i);
	            }
	            else
	            {
                    combineInfos.Add(mat, new CombineInfo(mat, filter, i));
                }	            
	        }

	        // The whole source object is deactivated, including any other components on it,
	        // except for the combiner's own object, where only the renderer is disabled.
	        if (filter.gameObject == gameObject)
	            render.enabled = false;
	        else
	            filter.gameObject.SetActive(false);
	    }

        // Combine mesh by material instance
	    foreach (var combineInfo in combineInfos.Values)
	    {
	        // The child is named after its material.
	        var go = new GameObject(combineInfo.SharedMaterial.name);
            
	        var filter = go.AddComponent<MeshFilter>();
	        var render = go.AddComponent<MeshRenderer>();

	        // On a filter with no mesh, reading mesh creates a fresh empty one to fill. Passing
	        // true merges all parts into a single submesh, matching the one shared material.
	        filter.mesh.CombineMeshes(combineInfo.CombineInstances.ToArray(), true);

	        render.sharedMaterial = combineInfo.SharedMaterial;

	        render.useLightProbes = UseLightProbes;
            
	        go.transform.parent = transform;
	    }
	}

    /// <summary>
    /// Copies the world matrix and mesh from a filter, then selects which submesh to merge.
    /// </summary>
    private static CombineInstance CreateInstance(MeshFilter filter, int index)
    {
        var instance = CreateInstance(filter);
        instance.subMeshIndex = index;
        return instance;
    }

    private static CombineInstance CreateInstance(MeshFilter filter)
    {
        return new CombineInstance
        {
            mesh = filter.mesh,
            transform = filter.transform.localToWorldMatrix
        };
    }
    
    private static void GetMeshRendererInChild(List<MeshFilter> list, Transform transform)
    {
		// Returning here also skips the children, so the whole subtree stays uncombined.
		if(transform.GetComponent<Animation>() || transform.GetComponent<Rigidbody>() || transform.GetComponent<DestructibleObjScript>() || transform.GetComponent<DontCombineMe>())
		{
			return;
		}

        var filter = transform.GetComponent<MeshFilter>();
        if (filter != null)
        {
            list.Add(filter);
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            GetMeshRendererInChild(list, transform.GetChild(i));
        }
    }

    /// <summary>
    /// Holds one material and every submesh instance that uses it.
    /// </summary>
    private class CombineInfo
    {
        public Material SharedMaterial;
        public List<CombineInstance> CombineInstances = new List<CombineInstance>();

        public CombineInfo(Material mat, MeshFilter meshFilter, int index)
        {
            SharedMaterial = mat;
            AddInstance(meshFilter, index);
        }

        public void AddInstance(MeshFilter filter, int index)
        {
            CombineInstances.Add(CreateInstance(filter, index));
        }
    }
}
