/*
 * At Awake, which also runs in edit mode, puts Cubemap into the _Cube texture of the shared
 * materials of every Renderer in the scene. Null materials and materials without that property are
 * skipped.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class CubemapController : MonoBehaviour {

    private const string CubemapPropName = "_Cube";

    public Cubemap Cubemap;

    public Material[] ExcludeMaterials;

    void Awake()
    {
        SetupMaterials();
    }

	private void SetupMaterials() {
        var materials = FindObjectsOfType<Renderer>().SelectMany(r => r.sharedMaterials);
        foreach (var mat in materials)
        {
            if (mat == null || !mat.HasProperty(CubemapPropName))
            {
                continue;
            }
            mat.SetTexture(CubemapPropName, Cubemap);
        }
	}
}
