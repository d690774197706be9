/*
 * Tags a grid child with the PushNotificationState value PushNotificationSettings matches.
 */
using UnityEngine;

public class PushState : MonoBehaviour {

	public PushNotificationState state;
}
