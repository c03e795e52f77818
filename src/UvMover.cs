/*
 * Inspector-triggered tool: when Execute is set, the next Update clears the flag and replaces
 * every UV used by the chosen submesh with its absolute value. With debug on, it logs the values
 * before and after.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Renderer))]
public class UvMover : MonoBehaviour
{
    [SerializeField]
    public int SubMeshIndex;

    [SerializeField]
    public float UvFactor;

    [SerializeField]
    public float UvOffset;

    [SerializeField]
    public bool Execute;

    [SerializeField]
    public bool debug;

    void Awake ()
    {
	
    }
	
    void Update () {

        if (Execute)
        {
            Execute = false;
            var filter = GetComponent<MeshFilter>();
            // Reading filter.mesh works on this object's own mesh instance, so other users of the
            // mesh asset are unaffected.
            var mesh = filter.mesh;
            var uvs = mesh.uv;

            var indices = mesh.GetIndices(SubMeshIndex);

            foreach (var index in indices)
	        {
                if (debug)
                {
                    Debug.Log(uvs[index]);
                }
			    // For example, (-0.25, 0.5) becomes (0.25, 0.5); a vertex shared by several
			    // triangles is visited repeatedly with the same result.
			    uvs[index] = new Vector2(Mathf.Abs(uvs[index].x), Mathf.Abs(uvs[index].y));
		        if (debug)
		        {
		            Debug.Log(uvs[index]);
		        }
	        }

            mesh.uv = uvs;
            
        }
        
	}
}
