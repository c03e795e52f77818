/*
 * Holds normal and boss hazard tweens and visuals; HideHazard stops both alpha tweens and zeroes
 * both panels' alpha, while Initialize and OnShow do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class HazardController
{
	public TweenAlpha HazardTweenAlpha;
	public TweenAlpha BossHazardTweenAlpha;
	
	public UISprite HazardSprite;
	public GameObject BossHazardObject;
	
	public string HazardGrenadeSpriteName;
	public string HazardRocketSpriteName;
	
	public void Initialize()
	{
	}
	
	public void OnShow()
	{
	}
	
	private void HideHazard()
	{
		HazardTweenAlpha.enabled = BossHazardTweenAlpha.enabled = false;
		HazardTweenAlpha.gameObject.GetComponent<UIPanel>().alpha = BossHazardTweenAlpha.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
	}
}
