/// <summary>
/// The player's choice of push notifications, as the inbox server keeps it (InboxManager.pushState).
/// </summary>
public enum PushNotificationState {
	On,
	Off,
}
