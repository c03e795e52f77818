/*
 * At Awake, which also runs in edit mode, writes PowderTexture into the shared materials of every
 * scene renderer that has _PowderTexture, then publishes Amount as a global shader float.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PowderController : MonoBehaviour
{
    private const string PowderTexturePropName = "_PowderTexture";
    private const string PowderAmountPropName = "_GlobalAmount";

    public Texture PowderTexture;
    [Range(0.0f, 1.0f)]
    public float Amount;

    void Awake()
    {
        SetupShaders();
    }

    private void SetupShaders()
    {
        var materials = FindObjectsOfType<Renderer>().SelectMany(r => r.sharedMaterials);

        foreach(var mat in materials)
        {
            if (mat == null || !mat.HasProperty(PowderTexturePropName))
            {
                continue;
            }
            mat.SetTexture(PowderTexturePropName, PowderTexture);
        }

        // Applied only at Awake, so later changes to Amount do not reach the shaders through this
        // code.
        Shader.SetGlobalFloat(PowderAmountPropName, Amount);
    }
}
