/*
 * Every frame, including in edit mode, draws a 40-unit red ray along the object's forward axis and
 * marks the nearest physics hit with a small wire sphere.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DebugRaycaster : MonoBehaviour {

	// Update is called once per frame
	void Update () 
    {
        Ray ray = new Ray(transform.position, transform.forward);

        Debug.DrawRay(ray.origin, ray.direction * 40f, Color.red);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            DebugExtension.DebugWireSphere(hit.point, Color.red, 0.1f, 0f, true);
        }
	}
}
