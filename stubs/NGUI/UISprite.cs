// Part of the stand-in for the NGUI plug-in: sprites, textures and the atlas they take sprites from.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public enum Mirror { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;

	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>
	/// The sprite is drawn twice, the second copy mirrored, along these axes.
	/// </summary>
	public Mirror mirror = Mirror.Nothing;

	public UISpriteData GetAtlasSprite () { return atlas != null ? atlas.GetSprite(spriteName) : null; }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	[SerializeField] Material mMaterial;

	public override Material material { get { return mMaterial; } set { mMaterial = value; } }
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite (string name)
	{
		return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
	}
}

[Serializable]
public class UISpriteData
{
	public string name;
	public int width;
	public int height;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}
