/*
 * Plays background music on two AudioSource channels, crossfading between clips picked at random
 * from the nodes tagged with the requested MusicSignal. Setting ActiveSignal queues a fade-in
 * node. Each Update applies suppression timing and time-scale pitch, lets UpdateChannels swap in
 * the queued node once the outgoing one has faded to zero, and lets UpdateActive queue silence or
 * the next clip for unlooped tracks near their end. UpdateVolume then ramps the fade levels.
 * Initiate must run first, because it creates the channels and sets the Instance that GetNode
 * reads.
 */
using System;
using ArrayExtension;
using UnityEngine;

namespace JukeBox
{
	[Serializable]
	public class Node
	{
		public MusicSignal Signal;

		public AudioClip Sample;
		public bool Looped;

		/// <summary>
		/// Runtime only: UpdateChannels stores the channel time here when a looped node is faded
		/// out and restores it when that node plays again.
		/// </summary>
		[NonSerialized]
		public float LastPos;
	}

	public class ChannelNode
	{
		public Node Info;
		/// <summary>
		/// -1 means no AudioSource is held; the volume helpers and ReleaseChannel do nothing for
		/// it.
		/// </summary>
		public int Channel	= -1;
		/// <summary>
		/// The node's own fade level in [0, 1]. UpdateVolume multiplies it by the player volume
		/// before writing ChannelVolume.
		/// </summary>
		public float Volume;

		public ChannelNode(Node info)
		{
			Info = info;
		}

		public float ChannelVolume
		{
			get { return Controller.GetChannelVolume(Channel); }
			set { Controller.SetChannelVolume(Channel, value); }
		}

		public void ReleaseChannel()
		{
			Controller.ReleaseChannel(Channel);
			Volume	= 0;
			Channel = -1;
		}

		public bool AcquireChannel()
		{
			if (Channel != -1)
			{
				return true;
			}

			// GetChannel returns -1 when both channels are locked, and the node then stays silent.
			Channel	= Controller.GetChannel(Info.Sample, Info.Looped);
			Volume	= 0f;
			return Channel != -1;
		}
	}

	public static class ChannelNodeHelper
	{
		public static bool IsValid(this ChannelNode node)
		{
			return node != null && node.Channel != -1;
		}
	}

	[Serializable]
	public class Controller
	{
		public const int MAX_CHANNELS					= 2;
		public const float MUSIC_SUPRESSED_VOLUME		= 0.25f;

		public const float MAX_MUSIC_SLOWDOWN			= 0.6F;							// [0, 1]
		/// <summary>
		/// With a slowdown of 0.6 this is 2.5, which maps the pitch range [0.6, 1] onto [0, 1] for
		/// the volume compensation.
		/// </summary>
		public const float MAX_MUSIC_SLOWDOWN_FACTOR	= 1F / (1 - MAX_MUSIC_SLOWDOWN);	// 1F / (1 - N)
		public const float MAX_MUSIC_SLOWDOWN_VOLUME	= .1F;
		public const float FADE_TIME					= 1f;
		public const float FADE_SPEED					= 1f / FADE_TIME;

		public static float	MasterVolume	 			= 1f;						

		public Node[] Nodes;

		private static ChannelNode m_ActiveNode;
		private static ChannelNode m_FadeInNode;
		private static ChannelNode m_FadeOutNode;
		private static FadeMode m_FadeMode;

		private static float m_SlowdownVolume		= 1f;
		private static float m_SubmasterVolume		= 1f;
		private static float m_SubmasterTarget		= 1f;
		private static float m_MasterPitch			= 1f;
		/// <summary>
		/// Zero means no suppression is pending; otherwise it is the unscaled time at which the
		/// submaster target returns to 1.
		/// </summary>
		private static float m_SupressorEnd;

		private static AudioSource[] m_Channels;
		private static bool[] m_ChannelsLock;

		private static MusicSignal m_ActiveSignal;

		public static Controller Instance
		{
			get;
			private set;
		}

		public static MusicSignal ActiveSignal
		{
			get { return m_ActiveSignal; }
			set
			{
				if (value == m_ActiveSignal)
				{
					return;
				}
				// In Outplace mode, UpdateVolume holds the new node at zero until the outgoing
				// node has fully faded.
				m_FadeMode		= FadeMode.Outplace;
				m_ActiveSignal	= value;
				// The node being faded out is excluded from the random pick. When no node carries
				// the signal, the signal falls back to Silence, and UpdateActive then fades out
				// the current node.
				m_FadeInNode	= GetNode(m_ActiveSignal, m_FadeOutNode);

				if (m_FadeInNode == null)
				{
					m_ActiveSignal = MusicSignal.Silence;
				}
			}
		}

		public void Initiate(Transform root)
		{
			Instance						= this;
			var goRootChannels				= new GameObject("@MusicChannels");
			goRootChannels.transform.SetParent(root);
		
			m_Channels						= new AudioSource[MAX_CHANNELS];
			for (int i = 0; i < m_Channels.Length; ++i)
			{
				var channel					= goRootChannels.AddComponent<AudioSource>();
				channel.playOnAwake			= false;
				channel.ignoreListenerVolume= true;
				m_Channels[i]				= channel;
			}

			m_ChannelsLock					= new bool[m_Channels.GetLength()];
			m_ChannelsLock.MapMut((x) => false);
		}

		public static void Supress(float time, float targetVolume = MUSIC_SUPRESSED_VOLUME)
		{
			if (time < 0)
			{
				return;
			}

			// Overlapping calls keep the lowest target and the latest end: Supress(2, 0.5) then
			// Supress(1, 0.25) at the same moment gives 0.25 until two seconds later.
			m_SubmasterTarget	= Mathf.Min(m_SubmasterTarget, targetVolume);
			m_SupressorEnd		= Mathf.Max(m_SupressorEnd, Time.unscaledTime + time);
		}

		public static void Update()
		{
			// Submaster volume management.
			if (m_SupressorEnd != 0f && Time.unscaledTime > m_SupressorEnd)
			{
				m_SupressorEnd		= 0f;
				m_SubmasterTarget	= 1f;
			}

			if (MainController.GameStates.Settings.EnableSounds)
			{
				// Volume drops five times faster than it recovers: going from 1 to 0.25 takes 0.15
				// s of unscaled time, and going back takes 0.75 s.
				float speed			= m_SubmasterTarget > m_SubmasterVolume ? Time.unscaledDeltaTime : 5 * Time.unscaledDeltaTime;

				m_SubmasterVolume	= Mathf.MoveTowards(m_SubmasterVolume, m_SubmasterTarget, speed);
			}
			else
			{
				m_SubmasterVolume	= Mathf.MoveTowards(m_SubmasterVolume, 1f, Time.unscaledDeltaTime);
			}

			// Channel pitch management.
			m_MasterPitch			= Mathf.Lerp(MAX_MUSIC_SLOWDOWN, 1, Time.timeScale);

			// Channel volume compensate.
			m_SlowdownVolume		= Mathf.Lerp(MAX_MUSIC_SLOWDOWN_VOLUME, 1, (m_MasterPitch - MAX_MUSIC_SLOWDOWN) * MAX_MUSIC_SLOWDOWN_FACTOR);

			// Swapping in the queued node before UpdateActive runs, and writing volumes after
			// both, means each frame acts on the settled state.
			UpdateChannels();
			UpdateActive();

			UpdateVolume();
			UpdateChannelsPitch();
		}

		private static void UpdateChannelsPitch()
		{
			for (int i = 0; i < m_Channels.Length; ++i)
				if(m_ChannelsLock[i])
					m_Channels[i].pitch = m_MasterPitch;
		}

		private static void UpdateChannels()
		{
			if (m_FadeOutNode != null)
			{
				if (m_FadeOutNode.Volume > 0)
				{
					return;
				}
				if (m_FadeOutNode.Channel != -1 && m_FadeOutNode.Info.Looped)
				{
					// The position must be read before ReleaseChannel stops the source.
					m_FadeOutNode.Info.LastPos	= m_Channels[m_FadeOutNode.Channel].time;
				}
				m_FadeOutNode.ReleaseChannel();
				m_FadeOutNode	= null;
			}

			if (m_FadeInNode == null)
			{
				return;
			}

			// If nothing was active, the fade-out node becomes null and UpdateVolume fades the new
			// node in immediately.
			m_FadeOutNode		= m_ActiveNode;
			m_ActiveNode		= m_FadeInNode;

			m_ActiveNode.AcquireChannel();
			if (m_ActiveNode.Channel != -1)
			{
				if (m_ActiveNode.Info.Looped)
				{
					m_Channels[m_ActiveNode.Channel].time	= m_ActiveNode.Info.LastPos;
				}

				// Sets the current slowdown pitch on the newly locked channel before Play starts
				// it.
				UpdateChannelsPitch();
				m_Channels[m_ActiveNode.Channel].Play();
			}

			m_FadeInNode			= null;
		}

		private static void UpdateActive()
		{
			if(m_ActiveNode == null)
				return;
			if(m_ActiveNode.Channel == -1)
				return;
			// Nothing new is queued while a transition is still in progress.
			if(m_FadeInNode != null || m_FadeOutNode != null)
				return;

			if(m_ActiveSignal == MusicSignal.Silence)
			{
				m_FadeOutNode = m_ActiveNode;
				m_ActiveNode = null;
			}
			else
			{
				if (m_ActiveNode.Info.Looped)
				{
					return;
				}
				var channel	= m_Channels[m_ActiveNode.Channel];
				// Unlooped clips queue the next track one second before their end, in Inplace
				// mode, so both fades run together.
				if (channel.time >= (channel.clip.length - 1))
				{
					m_FadeMode		= FadeMode.Inplace;
					m_FadeInNode	= GetNode(m_ActiveSignal, m_ActiveNode);
				}
			}
		}

		private static void UpdateVolume()
		{
			// The lower of the slowdown and submaster levels wins: 0.55 and 0.25 give 0.25 ×
			// MasterVolume.
			float playerVolume	= MasterVolume * Mathf.Min(m_SlowdownVolume, m_SubmasterVolume);
			
			// Update volumes.
			bool inplace	= m_FadeMode == FadeMode.Inplace;

			if (m_FadeOutNode.IsValid())
			{
				if (m_FadeOutNode.Volume > 0)
				{
					// With FADE_SPEED 1, a full fade takes one second of unscaled time.
					m_FadeOutNode.Volume	-= Time.unscaledDeltaTime * FADE_SPEED;
					if (m_FadeOutNode.Volume < 0)
					{
						m_FadeOutNode.Volume	= 0;
						inplace				= true;
					}
				}
				
				m_FadeOutNode.ChannelVolume	= m_FadeOutNode.Volume * playerVolume;
			}
			else inplace		= true;

			if (m_ActiveNode.IsValid())
			{
				if (inplace && m_ActiveNode.Volume < 1)
				{
					m_ActiveNode.Volume	+= Time.unscaledDeltaTime * FADE_SPEED;
					if (m_ActiveNode.Volume > 1)
					{
						m_ActiveNode.Volume	= 1;
					}
				}
				m_ActiveNode.ChannelVolume	= m_ActiveNode.Volume * playerVolume;
			}
		}

		public static int GetChannel(AudioClip sample, bool looped)
		{
			// Takes the first unlocked channel, or -1 when every channel is locked.
			int channel	= m_ChannelsLock.FindFirst(false);
			if (channel != -1)
			{
				m_ChannelsLock[channel]		= true;
				var ch						= m_Channels[channel];
				ch.clip						= sample;
				ch.loop						= looped;
				ch.volume					= 0;
			}
			return channel;
		}

		public static float GetChannelVolume(int channel)
		{
			return channel == -1 ? 0 : m_Channels[channel].volume;
		}

		public static void SetChannelVolume(int channel, float value)
		{
			if (channel == -1)
			{
				return;
			}
			m_Channels[channel].volume	= value;
		}

		public static void ReleaseChannel(int channel)
		{
			if (channel == -1)
			{
				return;
			}

			m_ChannelsLock[channel]		= false;
			var ch						= m_Channels[channel];
			ch.Stop();
			ch.volume					= 0;
		}

		private static ChannelNode GetNode(MusicSignal signal, ChannelNode excludeNode = null)
		{
			var excluder		= excludeNode == null ? null : excludeNode.Info;
			// The random pick skips the excluded node. The Find fallback allows it when it is the
			// only match, so a lone track for a signal repeats.
			Node info	= Instance.Nodes.SelectRandom((node) => node != excluder && node.Signal == signal);

			if (info == null)
			{
				info		= Instance.Nodes.Find((node) => node.Signal == signal);
			}
			return info != null ? new ChannelNode(info) : null;
		}
	}
}
