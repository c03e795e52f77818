/*
 * Declares music signal kinds (silence, town, battle) and two fade modes.
 */
using UnityEngine;

namespace JukeBox
{
	public enum MusicSignal
	{
		Silence,
		Town,
		Battle
	}

	public enum FadeMode
	{
		Inplace,
		Outplace
	}
};
