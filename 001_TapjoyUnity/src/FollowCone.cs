using UnityEngine;

/// <summary>
/// Marks an object that follows the cone; the director shows its name.
/// </summary>
public class FollowCone : MonoBehaviour
{
}
