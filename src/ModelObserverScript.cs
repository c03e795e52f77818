/*
 * Controls a character preview: toggles its observer camera, restores the rotation captured in
 * Initialize when shown, and spins the model about its own up axis from drag input.
 */
using UnityEngine;

public class ModelObserverScript : MonoBehaviour
{
	public Camera CameraObserver;
	public TownCharacterController TownCharacterController;
	
	public void Initialize()
	{
		TownCharacterController.Initialize();		
		_defautRotation = TownCharacterController.transform.rotation;
	}
	
	public void SetActive(bool isActive)
	{
		CameraObserver.gameObject.SetActive(isActive);
		if (isActive)
			TownCharacterController.transform.rotation = _defautRotation;
	}
	
	private Quaternion _defautRotation;

	public void Rotate(Vector2 delta)
	{
		var t = TownCharacterController.transform;
		// Half a degree per unit of horizontal drag, negated; a delta.x of 10 turns the model by
		// −5 degrees.
		t.RotateAround (t.position, t.up, -delta.x * 0.5f);
	}
}
