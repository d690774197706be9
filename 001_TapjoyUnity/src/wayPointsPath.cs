using UnityEngine;

/// <summary>
/// Marks the object of a path-mode path whose children, in order, are the path's waypoints; it is
/// named after the path.
/// </summary>
public class wayPointsPath : MonoBehaviour
{
}
