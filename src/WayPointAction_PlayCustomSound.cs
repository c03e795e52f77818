/*
 * Plays a random clip from Clips when a character arrives: in 2D, attached to the character, or at
 * this waypoint's position, checked in that order.
 */
using ArrayExtension;
using UnityEngine;

public class WayPointAction_PlayCustomSound : IWayPointAction
{
	public float Volume = 1;
	public AudioClip[] Clips;
	public bool PlayOnce;
	public bool Play2D;
	public bool AttachToCharacter;

	private bool m_Played;

	public override void Action(BaseCharacterController character)
	{
		if (this.PlayOnce && this.m_Played)
		{
			return;
		}

		// Set before the clip check, so with PlayOnce an empty Clips still uses up the single
		// play.
		this.m_Played = true;

		if (this.Clips.GetLength() == 0)
		{
			return;
		}

		if (this.Play2D)
		{
			// Volume is not passed on the 2D path.
			SoundController.Play2DRandomSound(this.Clips);
		}
		else if (this.AttachToCharacter)
		{
			SoundController.Play3DRandomSound(this.Clips, character.transform, this.Volume);
		}
		else
		{
			SoundController.Play3DRandomSound(this.Clips, transform.position, this.Volume);
		}
	}
}
