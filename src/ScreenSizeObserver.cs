/*
 * Polls the screen size each frame and, on a change, refreshes UIRect anchors, ResizePanel scales
 * and BaseGrid layouts under this object, including inactive ones.
 */
using ArrayExtension;
using Gui.Mono;
using UnityEngine;

public class ScreenSizeObserver : MonoBehaviour
{
	/// <summary>
	/// Both start at 0, so the first Update with a real screen size triggers a refresh.
	/// </summary>
	private int _lastScreenWidth;
	private int _lastScreenHeight;

	private void Update()
	{
		if (_lastScreenWidth != Screen.width || _lastScreenHeight != Screen.height)
		{
			_lastScreenWidth = Screen.width;
			_lastScreenHeight = Screen.height;
			UpdateGuiAnchor();
		}
	}
	
	public void UpdateGuiAnchor()
	{
		UIRect[] rects = GetComponentsInChildren<UIRect>(true);
		ResizePanel[] resizePanels = GetComponentsInChildren<ResizePanel>(true);
	    BaseGrid[] grids = GetComponentsInChildren<BaseGrid>(true);

		rects.ForEach(rect => rect.UpdateAnchors());
		resizePanels.ForEach(resizePanel => resizePanel.CalculateScale());
		grids.ForEach(grid => grid.Reposition());
	}
}
