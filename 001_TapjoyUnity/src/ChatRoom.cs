using UnityEngine;

/// <summary>
/// The chat of a level: the global chat, or the chat of the online game being played there.
/// </summary>
public class ChatRoom : MonoBehaviour
{
	public enum RoomType
	{
		Global,
		Game
	}

	public static ChatRoom Instance;

	public RoomType roomType;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
