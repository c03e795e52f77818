/*
 * Plays each non-null Animation in Anims from the start, stopping its other clips, optionally
 * activating its object first. With DeactivateOnStop, a coroutine checks every frame and
 * deactivates the object once playback stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjAnimationHolder : MonoBehaviour
{
	public List<Animation> Anims;
	public bool ActivateOnPlay;
	public bool DeactivateOnStop;

	public void PlayOnes()
	{
		foreach (Animation animation in Anims)
		{
			if(animation == null)
				continue;
			if(ActivateOnPlay)
				animation.gameObject.SetActive(true);
			animation.Play(PlayMode.StopAll);
			if (DeactivateOnStop)
				StartCoroutine(DeactivateOnStopCoroutine(animation));
		}
	}

	private IEnumerator DeactivateOnStopCoroutine(Animation animation)
	{
		while (animation.isPlaying)
			yield return null;
		animation.gameObject.SetActive(false);
	}
}
