using UnityEngine;

/// <summary>
/// Marks the point of the car where its number plate is attached.
/// </summary>
public class AttachPlate : MonoBehaviour
{
}
