/*
 * Recenters a scrollable NGUI panel on the clicked object. An ancestor UICenterOnChild, if
 * present, does the centering. Otherwise, for a clipping ancestor UIPanel, the code computes the
 * panel position that centers this object, constrains it to the scroll bounds, rounds it and
 * springs the panel there.
 */
using UnityEngine;

public class CustomUICenterOnClick : MonoBehaviour
{
	
	public void OnClick()
	{
		var centerOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		var draggablePanel = NGUITools.FindInParents<UIPanel>(gameObject);
		// UICenterOnChild takes priority: if one exists but is disabled, nothing moves, even when
		// a clipping panel is also present.
		if (centerOnChild != null)
		{
			if (centerOnChild.enabled)
				centerOnChild.CenterOn(transform);
		}
		else if (draggablePanel != null && draggablePanel.clipping != UIDrawCall.Clipping.None)
		{
			var scrollView = draggablePanel.GetComponent<UIScrollView>();
			// The target panel local position is this object's position in panel space, negated.
			var valueToMove = -draggablePanel.cachedTransform.InverseTransformPoint(transform.position);

			// On an axis the scroll view can't move along, keep the panel's current coordinate so
			// that axis stays put.
			if (!scrollView.canMoveHorizontally){ valueToMove.x = draggablePanel.cachedTransform.localPosition.x; }
			if (!scrollView.canMoveVertically){ valueToMove.y = draggablePanel.cachedTransform.localPosition.y; }

			// This is how far the panel would travel. The scroll bounds are shifted by it to test
			// where the content would end up.
			Vector3 offset = valueToMove - draggablePanel.transform.localPosition;
			
			// Constrain the calculated absolute position to the contraints of the scroll view
			Vector3 constrained = draggablePanel.CalculateConstrainOffset(scrollView.bounds.min + offset, scrollView.bounds.max + offset);

			// Discard the constraint correction on locked axes so the kept coordinate survives the
			// addition below.
			if (!scrollView.canMoveHorizontally) constrained.x = 0.0f;
			if (!scrollView.canMoveVertically) constrained.y = 0.0f;

			// Round the calculated position
			valueToMove.x = Mathf.Round(valueToMove.x + constrained.x);
			valueToMove.y = Mathf.Round(valueToMove.y + constrained.y);

			// Spring the panel to this calculated position
			SpringPanel.Begin(draggablePanel.cachedGameObject, valueToMove, 6f);
		}
	}
}
