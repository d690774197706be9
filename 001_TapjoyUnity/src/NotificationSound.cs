/*
 * Component that only holds an AudioClip reference set in the editor.
 */
using UnityEngine;

public class NotificationSound : MonoBehaviour {
	public AudioClip sound;
}
