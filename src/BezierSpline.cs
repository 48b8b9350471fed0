using UnityEngine;

/// <summary>
/// A BezierCurve whose four control points are set one by one; points and directions come in
/// world space from BezierCurve.
/// </summary>
public class BezierSpline : BezierCurve {
	public bool Loop;

	public Vector3 GetControlPoint (int index) {
		return points[index];
	}

	public void SetControlPoint (int index, Vector3 point) {
		points[index] = point;
	}
}
