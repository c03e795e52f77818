/*
 * Groups NGUI tweeners so they start together after a shared delay, and lets one group's delay be
 * anchored to another group's timeline. Play records a start time, and Update waits for it before
 * playing each tweener in its chosen direction. An anchored group's Delay is interpolated between
 * its anchor's Delay and the anchor's end time plus an offset. A static dictionary maps each
 * anchor to its dependents, so UpdateAnchor cascades down the chain. Finished callbacks attach
 * only to the longest-running tweener.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gui.Mono
{
	/// <summary>
	/// Forward picks the play direction. Reset decides whether ResetToBeginning rewinds the tweener
	/// (true) or Initialization does (false).
	/// </summary>
	[Serializable]
	public class AnimationTweenInfo
	{
		public UITweener Tweener;
		public bool Forward;
		public bool Reset;
	}
	
	/// <summary>
	/// AnchorFactor 0 starts this group at the anchor's own Delay; 1 starts it at the anchor's end
	/// time plus OffsetTime.
	/// </summary>
	[Serializable]
	public class AnchorAnimationGroupInfo
	{
		public TweenAnimationGroup AnchorAnimationGroup;
		[Range(0f, 1f)]
		public float AnchorFactor;
		public float OffsetTime;
		
		public AnchorAnimationGroupInfo(TweenAnimationGroup anchorAnimationGroup, float anchorFactor, float offsetTime)
		{
			AnchorAnimationGroup = anchorAnimationGroup;
			AnchorFactor = Mathf.Clamp01(anchorFactor);
			OffsetTime = offsetTime;
		}
	}

	[ExecuteInEditMode]
	public class TweenAnimationGroup : MonoBehaviour
	{
		public List<AnimationTweenInfo> TweenerInfos;
		public float Delay;
		public bool IsShowGroup;
		public AnchorAnimationGroupInfo StartAnchorAnimationGroup;
		
		private float _startTime;
		private bool _start;
		private bool _isInitialized;

		/// <summary>
		/// Maps an anchor group to the groups anchored on it. It is static, so it is shared by
		/// every instance.
		/// </summary>
		private static readonly Dictionary<TweenAnimationGroup, List<TweenAnimationGroup>> AnchorAnimationGroupDictionary = new Dictionary<TweenAnimationGroup, List<TweenAnimationGroup>>();
		
		#region Editor

		[HideInInspector]
		public bool Foldout;

		[HideInInspector]
		public bool ListFoldout;

		[HideInInspector]
		public string Description;

		#endregion

		void Awake()
		{
			// The component also runs in edit mode; registration and rewinding happen only in play
			// mode.
			if(!Application.isPlaying)
				return;
			
			Initialization();
		}

		void Update()
		{
			// Waits for the time recorded by Play; clearing _start afterwards makes each Play call
			// fire the tweeners once.
			if(Time.time < _startTime)
				return;

			if (!_start)
				return;

			_start = false;

			ForeachTweener(tweenInfo => tweenInfo.Tweener.Play(tweenInfo.Forward));
		}
		
		public void Initialization()
		{
			// Guard so this group registers with its anchor only once, whether called from Awake
			// or directly.
			if(_isInitialized)
				return;
			
			_isInitialized = true;
			
			if(StartAnchorAnimationGroup != null)
			{
				AddAnchor(StartAnchorAnimationGroup.AnchorAnimationGroup);
			}
			
			// Only tweeners not flagged Reset are rewound here; flagged ones are rewound by
			// ResetToBeginning.
			TweenerInfos.ForEach(t =>
			{
				if(!t.Reset)
					t.Tweener.ResetToBeginning();
			});
		}

		public void SetAnchorAnimationGroup(AnchorAnimationGroupInfo anchorAnimationGroupInfo)
		{
			StartAnchorAnimationGroup = anchorAnimationGroupInfo;

			// Registers as a dependent of the new anchor before recomputing, so later changes to
			// that anchor reach this group.
			AddAnchor(anchorAnimationGroupInfo.AnchorAnimationGroup);
			
			UpdateAnchor();
		}
		
		public void UpdateAnchor()
		{
			if ((StartAnchorAnimationGroup == null)
			 || (StartAnchorAnimationGroup.AnchorAnimationGroup == null))
			{
				StartAnchorAnimationGroup = null;
				return;
			}
			
			// Example: anchor Delay 1, anchor max play time 3, OffsetTime 0.5 and AnchorFactor 0.5
			// give Lerp(1, 3.5, 0.5) = 2.25.
			Delay = Mathf.Lerp(StartAnchorAnimationGroup.AnchorAnimationGroup.Delay,  StartAnchorAnimationGroup.AnchorAnimationGroup.GetMaxPlayTime() + StartAnchorAnimationGroup.OffsetTime, StartAnchorAnimationGroup.AnchorFactor); 
			
			List<TweenAnimationGroup> list;
			if (AnchorAnimationGroupDictionary.TryGetValue(this, out list))
			{
				// A dependent entry with no groups is dropped from the shared dictionary instead
				// of being cascaded.
				if ((list == null) || (list.Count == 0))
				{
					AnchorAnimationGroupDictionary.Remove(this);					
				}
				else
				{
					// Dependents recompute from this group's new Delay and end time.
					list.ForEach(g => g.UpdateAnchor());
				}
			}
		}

		public void Play()
		{
			_start = true;
			// The start time is fixed now, so changing Delay later doesn't affect this pending
			// start.
			_startTime = Time.time + Delay;
		}
		
		public void ResetToBeginning()
		{
			// Reset-flagged tweeners are moved to their starting side: the beginning when playing
			// forward, the end when playing in reverse. Every tweener is disabled until Play.
			ForeachTweener(tweenInfo =>
			               {
				               if (tweenInfo.Reset)
				               {
					               if(tweenInfo.Forward)
						              tweenInfo.Tweener.ResetToBeginning();
					               else
						              tweenInfo.Tweener.ResetToEnd();
				               }
				               tweenInfo.Tweener.enabled = false;
			               });
		}
		
		public float GetMaxPlayTime()
		{
			var maxTimeTweener = GetMaxTimeTweener();
			
			float time = 0f;
			if (maxTimeTweener != null)
			{
				// Includes the group's own Delay. For example, tweener delay 0.2 + duration 1 +
				// Delay 0.5 = 1.7. Returns 0 when there are no tweeners.
				time = maxTimeTweener.delay + maxTimeTweener.duration + Delay;
			}
			
			return time;
		}

		public void AddOnFinished(EventDelegate del)
		{
			MaxTimeTweenerAction(tweener => tweener.AddOnFinished(del));
		}

		public void SetOnFinished(EventDelegate del)
		{
			MaxTimeTweenerAction(tweener => tweener.SetOnFinished(del));
		}
		
		public void ClearOnFinished()
		{
			MaxTimeTweenerAction(tweener => tweener.onFinished.Clear());
		}

		UITweener GetMaxTimeTweener()
		{
			// Picks the tweener with the largest delay plus duration. A tie keeps the earlier one,
			// and an empty list gives null.
			AnimationTweenInfo maxTimeTweener = null;

			ForeachTweener(tweenInfo =>
			               {
				               if (maxTimeTweener == null)
				               {
					               maxTimeTweener = tweenInfo;					               
				               }
				               else
				               {
					               if (tweenInfo.Tweener.delay + tweenInfo.Tweener.duration > maxTimeTweener.Tweener.delay + maxTimeTweener.Tweener.duration)
						               maxTimeTweener = tweenInfo;
				               }
			               });
			
			return maxTimeTweener != null ? maxTimeTweener.Tweener : null;
		}

		void MaxTimeTweenerAction(Action<UITweener> action)
		{
			var maxTimeTweener = GetMaxTimeTweener();
			
			if(maxTimeTweener != null)
				action(maxTimeTweener);
		}
		
		void ForeachTweener(Action<AnimationTweenInfo> tweenerAction)
		{
			TweenerInfos.ForEach(tweenerAction);
		}

#region Editor

		/// <summary>
		/// Cancels a pending start so a disabled group doesn't fire later.
		/// </summary>
		void OnDisable()
		{
			_start = false;
		}

		/// <summary>
		/// Editor context action that destroys each listed tweener component, then this component.
		/// </summary>
		[ContextMenu("Remove with tweeners")]
		void Remove()
		{
			TweenerInfos.ForEach(t => DestroyImmediate(t.Tweener));
			DestroyImmediate(this);
		}
		
		void AddAnchor(TweenAnimationGroup anchorAnimationGroup)
		{
			if(anchorAnimationGroup == null)
				return;
			
			List<TweenAnimationGroup> list;
			// Creates the dependent list the first time a group anchors on this anchor.
			if (!AnchorAnimationGroupDictionary.TryGetValue(anchorAnimationGroup, out list))
			{
				list = new List<TweenAnimationGroup>();
				AnchorAnimationGroupDictionary.Add(anchorAnimationGroup, list);
			}
			
			list.Add(this);
		}

#endregion
	}
}
