using UnityEngine;

/// <summary>
/// Marks a number plate's focus area on a car; AttachSpeedo removes these with their plate's
/// collider.
/// </summary>
public class FocusAreaClass : MonoBehaviour
{
}
