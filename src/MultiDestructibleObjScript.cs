/*
 * Copies one shared settings asset into every DestructibleObjScript below this object, including
 * inactive ones, and anchors light-probe sampling of the light-probe-using child renderers to this
 * object's transform.
 */
using UnityEngine;

public class MultiDestructibleObjScript : MonoBehaviour 
{
	public DestructibleObjSettings ObjectSettings;
	DestructibleObjScript[] m_Objects;
	
	// Use this for initialization
	protected virtual void Awake () 
	{
		m_Objects = GetComponentsInChildren<DestructibleObjScript>(true);
		foreach (var controller in m_Objects) {
			controller.ObjectSettings = ObjectSettings;
		}

	    var renderers = GetComponentsInChildren<Renderer>(true);
	    foreach (var renderer in renderers)
	    {
            if (renderer.useLightProbes)
            {
                renderer.probeAnchor = transform;
            }
	    }
	}
}
