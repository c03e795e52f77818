/*
 * Switches off the game object held in ObjectToHide whenever HideObject runs.
 */
using UnityEngine;

public class AnimatedDoorsHide : MonoBehaviour
{
	public GameObject ObjectToHide;

	private void HideObject()
	{
		ObjectToHide.SetActive(false);
	}
}
