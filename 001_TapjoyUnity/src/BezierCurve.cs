using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Point list with a cached length that PathLength recalculates only when it is marked dirty.
/// </summary>
public class BezierCurve 
{
	// Private variables
	private float pathLength;
	private List<Vector3> points = new List<Vector3>();
	
	/* Path properties */
	
	// Whether or not the calculated path length is accurate
	private bool pathLengthIsDirty = true;
	public float PathLength{
		get{
			if(pathLengthIsDirty){
				// Recalculate path length
				calculatePathLength();
				
			}
			return pathLength;
		}
	}
	
	/// <summary>
	/// The running total adds this segment, but marking it dirty means the next PathLength read
	/// replaces it with the sampled value.
	/// </summary>
	public void AddPoint(Vector3 v){
		points.Add (v);
		if(points.Count > 1){
			// Update path length (won't be totally accurate)
			int numPoints = points.Count;
			float dist = (points[numPoints-1] - points[numPoints-2]).magnitude;
			pathLength += dist;
		}
		pathLengthIsDirty = true;
	}
	
	public void UpdatePoint(int index, Vector3 v){
		if(index < 0 || index >= points.Count){
			return;
		}
		points[index] = v;
		pathLengthIsDirty = true;
	}
	
	/// <summary>
	/// No points gives Vector3.zero, and one point gives that point.
	/// </summary>
	public void GetInterpolatedPoint(float t, out Vector3 v){
		if(points.Count == 0){
			v = Vector3.zero;
			return;
		}else if(points.Count == 1){
			v = points[0];
			return;
		}
		int currPoint = 0;
		Vector3 point = points[0];
		// Blends toward each following point in turn by t. For points A, B, C and t = 0.5 the
		// result is 0.25A + 0.25B + 0.5C.
		while(currPoint < points.Count -1){
			currPoint++;
			
			// Interpolate point by t
			Vector3 nextPoint = points[currPoint];
			point = point + (nextPoint - point)*t;
		}
		v = point;
	}

	private void calculatePathLength(){
		if(points == null || points.Count == 0){
			// There is no path...
			pathLength = 0;
			pathLengthIsDirty = false;
			return;
		}
		
		/* Calculate path length by stepping through the path */
		int steps = 500;
		Vector3 lastPoint = points[0];
		float length = 0.0f;
		for(int i = 1; i<steps; i++){
			float t = ((float)i)/steps;
			Vector3 currPoint;
			GetInterpolatedPoint(t, out currPoint);
			length += (currPoint - lastPoint).magnitude;
			lastPoint = currPoint;
		}
		pathLength = length;	
		pathLengthIsDirty = false;
	}

	public int GetNumPoints ()
	{
		return points.Count;
	}

	/// <summary>
	/// No bounds check, so an out-of-range n throws ArgumentOutOfRangeException from List.
	/// </summary>
	public Vector3 GetPoint (int n)
	{
		return points[n];
	}
}
