using UnityEngine;

/// <summary>
/// Placeholder for the car body's status in free mode; the session's end looks it up but reads
/// nothing from it, so it holds nothing.
/// </summary>
public class carBodyStatus : MonoBehaviour
{
}
