/*
 * Draws a fading motion trail behind a UILabel. Awake creates TrailLength child copies with alpha
 * 1/2, 1/3, … and copies the label's look onto them. Each Update records the label's transform
 * with an unscaled timestamp, drops records older than TrailTime, and places the copies at records
 * spread from newest to oldest. Copies pick up later text or style changes only when
 * UpdateLabelParametrs runs again.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UILabel))]
public class TrailLabel : MonoBehaviour
{
	public int TrailLength;
	public float TrailTime;
	
	private UILabel _label;
	public UILabel Label { get { return _label; } }

	private readonly List<UILabel> _trailLabelList = new List<UILabel>();
	private readonly List<TrailLabelFrameInfo> _frameInfoList = new List<TrailLabelFrameInfo>();

	private void Awake ()
	{
		_label = GetComponent<UILabel>(); 
		
		for (int i = 0; i < TrailLength; i++)
		{
			var copyGameObject = NGUITools.AddChild(gameObject);			
            var copyLabel = copyGameObject.AddComponent<UILabel>();			
			_trailLabelList.Add(copyLabel);
			copyLabel.alpha = 1f / (i + 2);
		}				
		UpdateLabelParametrs();
   }

	private void Update()
	{
		// The index advances only when nothing is removed, so the element shifted into slot i is
		// checked next.
		for (int i = 0; i < _frameInfoList.Count; )
		{
			var frameInfo = _frameInfoList[i];
			if (frameInfo.Time < Time.unscaledTime - TrailTime)
			{
				_frameInfoList.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		
		// The current frame is appended after pruning, so the list always has at least one record
		// for the lookup below.
		_frameInfoList.Add(new TrailLabelFrameInfo()
		                   {
			                   Position = _label.cachedTransform.position, 
			                   Rotation = _label.cachedTransform.rotation, 
			                   Scale = _label.cachedTransform.localScale,
			                   Time = Time.unscaledTime
		                   });

		for (int i = 0; i < _trailLabelList.Count; i++)
		{
			var copyLabel = _trailLabelList[i];
			// Example: 5 copies and 11 records give index 10 (the newest) for i = 0 and (int)(10 ×
			// 0.2) = 2 for i = 4.
			int frameIndex = (int) ((_frameInfoList.Count - 1) * (1f - (float) i / (float)_trailLabelList.Count));
			var trailFrameInfo = _frameInfoList[frameIndex];
			
			copyLabel.cachedTransform.position = trailFrameInfo.Position;
			copyLabel.cachedTransform.rotation = trailFrameInfo.Rotation;
			copyLabel.cachedTransform.localScale = trailFrameInfo.Scale;
		}	
	}

	private void SetLabelValue(UILabel label)
	{
		// Assigning color also sets alpha, so the copy's own fade from Awake is saved and restored
		// at the end.
		var alpha = label.alpha;
		label.ambigiousFont = _label.ambigiousFont;
		label.text = _label.text;
		label.fontSize = _label.fontSize;
		label.color = _label.color;
		label.effectColor = _label.effectColor;
		label.effectStyle = _label.effectStyle;
		label.effectDistance = _label.effectDistance;
		// One step lower depth draws each copy just behind the source label.
		label.depth = _label.depth - 1;
		label.overflowMethod = _label.overflowMethod;
		label.width = _label.width;
		label.height = _label.height;
		label.alpha = alpha;
	}
	
	public void UpdateLabelParametrs()
	{
		_trailLabelList.ForEach(SetLabelValue);
	}
	
	public class TrailLabelFrameInfo
	{
		public float Time;
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scale;
	}
}
