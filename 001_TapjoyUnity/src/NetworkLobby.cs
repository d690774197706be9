using UnityEngine;

/// <summary>
/// The online lobby's state.
/// </summary>
public class NetworkLobby : MonoBehaviour
{
	// The room being created is a pro-mode room.
	public static bool isPro;
}
