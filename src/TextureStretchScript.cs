/*
 * Makes a UITexture of fixed aspect (16:9 or 2:1) cover the whole screen, cropping the overflow.
 * In Start it removes anchors. If the screen is wider than the texture, it sizes by width and may
 * shift vertically; otherwise it sizes by height and may shift horizontally. CenterXLine and
 * CenterYLine choose which part stays visible, clamped so no screen edge is left uncovered.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class TextureStretchScript : MonoBehaviour
{
	public enum AspectEnum :int
	{
		aspect_16x9 = 0,
		aspect_2x1 = 1
	}

	public AspectEnum AspectType;

	[Range(0f, 1f)]
	public float CenterXLine;

	[Range(0f, 1f)]
	public float CenterYLine;
		
	private UITexture _texture;
	private Dictionary<AspectEnum, float> _aspectDictionary;

	public TextureStretchScript()
	{
		CenterXLine = 0.5f;
		CenterYLine = 0.5f;
		
		var dictionary = new Dictionary<AspectEnum, float>();
		dictionary.Add(AspectEnum.aspect_16x9, 16f/9f);
		dictionary.Add(AspectEnum.aspect_2x1, 2f);
		_aspectDictionary = dictionary;
	}
	
	void Start()
	{
		UpdateTexture();
	}
	
	void UpdateTexture()
	{
		if (_texture == null)
		{
			_texture = GetComponent<UITexture>();
		}
		
		float textureAspect = _aspectDictionary[AspectType];
		_texture.aspectRatio = textureAspect;

		// Both aspects are rounded to two decimals so near-equal ratios compare as equal.
		float textureClientAspect = (float)System.Math.Round(textureAspect, 2);
		float screenAspect = (float)System.Math.Round(((float)Screen.width)/((float)Screen.height), 2);

		_texture.SetAnchor(null, 0, 0, 0, 0);
		
		// Converts screen pixels to UI units under the current UIRoot scaling.
		float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);

		if (screenAspect > textureClientAspect)
		{
			_texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			// Two extra pixels of margin; with BasedOnWidth the height follows from this width.
			_texture.width = Mathf.RoundToInt((Screen.width + 2f) * adjust);
			
			// Half the overflow past the screen, which is the furthest the texture can shift
			// before exposing an edge. For example, a height of 1200 units on a 1080-unit screen
			// gives 60.
			float delta = (_texture.height - Screen.height * adjust) / 2f;
			
			if (delta > 0)
			{
				// A CenterYLine of 0.5 gives no shift; higher values move the texture up, capped
				// at delta.
				float offset = _texture.height * (CenterYLine - 0.5f);
				offset = Mathf.Clamp(offset, -delta, delta);
				_texture.SetRect(-_texture.width / 2f, -_texture.height / 2f + offset, _texture.width, _texture.height);
			}
		}
		else
		{
			_texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			_texture.height = Mathf.RoundToInt((Screen.height + 2f) * adjust);
			
			float delta = (_texture.width - Screen.width * adjust) / 2f;
			
			if (delta > 0)
			{
				// The sign is opposite to the vertical case: a CenterXLine above 0.5 moves the
				// texture left, capped at delta.
				float offset = _texture.width * (0.5f - CenterXLine);
				offset = Mathf.Clamp(offset, -delta, delta);
				_texture.SetRect(-_texture.width / 2f + offset, -_texture.height / 2f, _texture.width, _texture.height);
			}
		}
	}
}
