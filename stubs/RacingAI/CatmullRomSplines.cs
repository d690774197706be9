// Catmull-Rom spline (RacingAI replacement): a uniform Catmull-Rom curve through the points added, read by a parameter from 0 to 1 over the whole curve; open, or closed for the racing line.
using System.Collections.Generic;
using UnityEngine;

public class CatmullRomSplines
{
	readonly List<Vector3> points = new List<Vector3>();
	// A closed spline runs on from the last point back to the first, and its parameter wraps round.
	internal bool closed;

	public void AddPoint(Vector3 point)
	{
		points.Add(point);
	}

	// The point at t: 0 is the first control point, 1 the last (or the first again on a closed
	// spline); each piece between two control points takes an equal share of t.
	public void GetInterpolatedPoint(float t, out Vector3 point)
	{
		int n = points.Count;
		if (n < 2)
		{
			point = n == 0 ? Vector3.zero : points[0];
			return;
		}
		int pieces = closed ? n : n - 1;
		float s = (closed ? Mathf.Repeat(t, 1f) : Mathf.Clamp01(t)) * pieces;
		int i = Mathf.Min((int)s, pieces - 1);
		float u = s - i, u2 = u * u, u3 = u2 * u;
		Vector3 p0 = At(i - 1), p1 = At(i), p2 = At(i + 1), p3 = At(i + 2);
		point = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
	}

	// A control point by index: wraps round on a closed spline, holds at the ends of an open one.
	Vector3 At(int i)
	{
		int n = points.Count;
		return points[closed ? (i % n + n) % n : Mathf.Clamp(i, 0, n - 1)];
	}
}
