using UnityEngine;
/// <summary>
/// Spins the object every frame at the given per-axis speeds, in degrees per second.
/// </summary>
public class Rotator: MonoBehaviour
{
	Transform myTrans;
	public int rotateSpeedX = 0;
	public int rotateSpeedY = 20;
	public int rotateSpeedZ = 0;
	void Awake() {
		myTrans = transform;
	}
	void Update () {
		myTrans.Rotate(new Vector3((Time.deltaTime * rotateSpeedX), (Time.deltaTime * rotateSpeedY), (Time.deltaTime * rotateSpeedZ)));
	}
}
