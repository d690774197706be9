/*
 * Moves this object to the screen point where a finger touches down, keeping its current z
 * distance from the main camera.
 */
using UnityEngine;

public class MoveToFinger : MonoBehaviour
{
    private void OnEnable()
    {
        FingerGestures.OnFingerDown += OnFingerDown;
    }

    private void OnDisable()
    {
        // Unsubscribing in OnDisable stops the static event from calling into a disabled or
        // destroyed object.
        FingerGestures.OnFingerDown -= OnFingerDown;
    }

    void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        transform.position = GetWorldPos(fingerPos);
    }

    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(transform.position.z - cam.transform.position.z)));
    }
}
