/*
 * Scales this object uniformly by the ratio of the screen aspect to a chosen reference aspect
 * (16:9 or 4:3). The scale is computed in Awake, in edit mode as well.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ResizePanel : MonoBehaviour
{
	private const float _16x9AspectRation = 16f/9f;
	private const float _4x3AspectRation = 4f/3f;

	private static Dictionary<AspectRationEnum, float> _aspectDictionary;

	public AspectRationEnum AspectRation = AspectRationEnum._4x3;

	static ResizePanel()
	{
		var dictionary = new Dictionary<AspectRationEnum, float>();
		dictionary.Add(AspectRationEnum._16x9, _16x9AspectRation);
		dictionary.Add(AspectRationEnum._4x3, _4x3AspectRation);
		_aspectDictionary = dictionary;
	}

	void Awake()
	{
		CalculateScale();
	}

	public enum AspectRationEnum
	{
		_16x9 = 0,
		_4x3 = 1
	}

	public void CalculateScale()
	{			
		var aspect = (float)Screen.width/(float)Screen.height;
		// Example: 1920×1080 against 4:3 gives 1.778 / 1.333 ≈ 1.333, rounded below to 1.33.
		float scale = aspect/_aspectDictionary[AspectRation];
		scale = (float)System.Math.Round(scale, 2);		
		// The current scale is kept when the rounded ratio is 0.01 or less.
		if (Mathf.Abs(scale) > 0.01f)
		{
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
