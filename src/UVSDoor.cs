using UnityEngine;

/// <summary>
/// A named door of a vehicle that unloads passengers, played by the legacy Animation on its
/// object.
/// </summary>
public class UVSDoor : MonoBehaviour
{
	public string Name;
	public AnimationClip OpenClip;
	public AnimationClip CloseClip;

	/// <summary>
	/// Returns the time until the door is open.
	/// </summary>
	public float OpenDoor()
	{
		if (OpenClip == null)
		{
			return 0f;
		}
		GetComponent<Animation>().Play(OpenClip.name);
		return OpenClip.length;
	}

	public void CloseDoor()
	{
		if (CloseClip != null)
		{
			GetComponent<Animation>().Play(CloseClip.name);
		}
	}
}
