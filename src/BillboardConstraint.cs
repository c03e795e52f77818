using UnityEngine;

/// <summary>
/// Turns its object every frame to face the battle camera, as a billboard. StaticBatchingUtility
/// leaves it out of the combined meshes for that reason.
/// </summary>
public class BillboardConstraint : MonoBehaviour
{
	void LateUpdate()
	{
		Transform cameraTransform = MainController.Instance.CameraManager.MainCamera.transform;
		if (cameraTransform != null)
		{
			transform.rotation = cameraTransform.rotation;
		}
	}
}
