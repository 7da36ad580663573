// Stand-in for the BezierPath curve helper PathMovingObject uses: cubic Bezier segments through given points.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BezierPath {
	const int stepsPerSegment = 10;
	// Per segment: its start and two control points; then the last point.
	List<Vector3> controlPoints = new List<Vector3>();

	/// <summary>Control points lie on each point's tangent, scale times the segment length away.</summary>
	public void Interpolate(List<Vector3> points, float scale) {
		controlPoints.Clear();
		for (int i = 0; i < points.Count - 1; i++) {
			float len = Vector3.Distance(points[i], points[i + 1]) * scale;
			controlPoints.Add(points[i]);
			controlPoints.Add(points[i] + tangent(points, i) * len);
			controlPoints.Add(points[i + 1] - tangent(points, i + 1) * len);
		}
		if (points.Count > 0) controlPoints.Add(points[points.Count - 1]);
	}

	static Vector3 tangent(List<Vector3> p, int i) {
		Vector3 a = p[Math.Max(i - 1, 0)], b = p[Math.Min(i + 1, p.Count - 1)];
		float d = Vector3.Distance(a, b);
		return d > 0 ? (b - a) * (1f / d) : Vector3.zero;
	}

	/// <summary>Samples each segment evenly in t, then the last point.</summary>
	public List<Vector3> GetDrawingPoints2() {
		List<Vector3> result = new List<Vector3>();
		for (int s = 0; s + 3 < controlPoints.Count; s += 3) {
			for (int k = 0; k < stepsPerSegment; k++) {
				float t = k / (float)stepsPerSegment, u = 1f - t;
				result.Add(controlPoints[s] * (u * u * u) + controlPoints[s + 1] * (3f * u * u * t)
					+ controlPoints[s + 2] * (3f * u * t * t) + controlPoints[s + 3] * (t * t * t));
			}
		}
		if (controlPoints.Count > 0) result.Add(controlPoints[controlPoints.Count - 1]);
		return result;
	}
}
