// Racing line (RacingAI replacement): the line the AI follows, a closed Catmull-Rom spline through the positions of this object's children, in their order.
using UnityEngine;

public class BaseRacingLine : MonoBehaviour
{
	const int SamplesPerPoint = 10;

	CatmullRomSplines spline;
	Vector3[] samples;
	int builtFrom = -1;
	// Length of the closed line in world units.
	internal float length;

	// Builds the spline from the children's positions, again whenever their number changed.
	// False when there are too few children to make a line.
	internal bool Build()
	{
		int n = transform.childCount;
		if (n == builtFrom) return n >= 2;
		builtFrom = n;
		if (n < 2) return false;
		spline = new CatmullRomSplines { closed = true };
		for (int i = 0; i < n; i++) spline.AddPoint(transform.GetChild(i).position);
		samples = new Vector3[n * SamplesPerPoint];
		for (int k = 0; k < samples.Length; k++) spline.GetInterpolatedPoint((float)k / samples.Length, out samples[k]);
		length = 0;
		for (int k = 0; k < samples.Length; k++) length += Vector3.Distance(samples[k], samples[(k + 1) % samples.Length]);
		return length > 0;
	}

	// The point of the line at t (0 to 1 round the loop; other values wrap).
	internal Vector3 PointAt(float t)
	{
		Vector3 p;
		spline.GetInterpolatedPoint(Mathf.Repeat(t, 1f), out p);
		return p;
	}

	// How far round the loop (0 to 1) the point of the line nearest to this position is.
	internal float ProgressAt(Vector3 position)
	{
		int m = samples.Length, nearest = 0;
		float best = float.MaxValue;
		for (int k = 0; k < m; k++)
		{
			float d = (samples[k] - position).sqrMagnitude;
			if (d < best) { best = d; nearest = k; }
		}
		// Refine on the two short pieces either side of the nearest sample.
		float at = nearest;
		best = float.MaxValue;
		for (int a = nearest - 1 + m; a <= nearest + m; a++)
		{
			Vector3 from = samples[a % m], piece = samples[(a + 1) % m] - from;
			float f = piece.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(position - from, piece) / piece.sqrMagnitude) : 0f;
			float d = (from + piece * f - position).sqrMagnitude;
			if (d < best) { best = d; at = a % m + f; }
		}
		return Mathf.Repeat(at / m, 1f);
	}
}
