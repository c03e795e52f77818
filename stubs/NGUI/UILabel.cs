// Part of the stand-in for the NGUI plug-in: the text label.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = "";
	public int fontSize = 16;
	public Object ambigiousFont;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = new Vector2(1f, 1f);
	public Overflow overflowMethod = Overflow.ShrinkContent;

	/// <summary>
	/// The size of the text as printed, without its colour tags. With no font to measure, each
	/// character is taken as half the font size wide and each line as the font size high.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			string[] lines = Regex.Replace(text ?? "", @"\[([0-9a-fA-F]{6}|-)\]", "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}
