/*
 * Stores four control points of a cubic Bezier curve, draws them and their control polygon as
 * gizmos, and evaluates positions along the curve by phase.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour {

	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public Vector3 StartTangent; 
	public Vector3 EndTangent;
	public float WidthLineFactor;
	public Color LineColor;
	public float Radius;
	public Color GizmoColor;

	private Transform _transform;

	void OnDrawGizmos() {
		if(_transform == null) _transform = base.transform;
		// draw points
		Gizmos.color = GizmoColor;
		Gizmos.DrawSphere(StartPosition, Radius);
		Gizmos.DrawSphere(EndPosition, Radius);
		Gizmos.DrawSphere(StartTangent, Radius);
		Gizmos.DrawSphere(EndTangent, Radius);
		// draw lines
		Gizmos.color = Color.white;
		Gizmos.DrawLine(StartPosition, StartTangent);
		Gizmos.DrawLine(StartTangent, EndTangent);
		Gizmos.DrawLine(EndTangent, EndPosition);
	}

	/// <summary>
	/// Uses de Casteljau evaluation: three lerps between control points, two between those, then
	/// one final lerp. Phase 0 gives StartPosition, phase 1 gives EndPosition, and 0.5 gives (Start
	/// + 3·StartTangent + 3·EndTangent + End)/8. Phase is unclamped.
	/// </summary>
	public Vector3 GetPosition(float phase) {
		if(_transform == null) _transform = base.transform;
		Vector3 a1 = (StartTangent - StartPosition) * phase + StartPosition;
		Vector3 a2 = (EndTangent - StartTangent) * phase + StartTangent;
		Vector3 a3 = (EndPosition - EndTangent) * phase + EndTangent;
		Vector3 b1 = (a2 - a1) * phase + a1;
		Vector3 b2 = (a3 - a2) * phase + a2;
		return (b2 - b1) * phase + b1;
	}
}
