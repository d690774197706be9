using UnityEngine;

/// <summary>
/// The inbox's settings page, shown and hidden with the inbox's other pages.
/// </summary>
public class SettingsPage : MonoBehaviour
{
}
