using UnityEngine;

/// <summary>
/// Holds the local player's avatar pictures, in the sizes the screens show.
/// </summary>
public class AvatarManager : MonoBehaviour
{
	public static Texture2D myAvatarMedium;
	public static Texture2D myAvatarLarge;
}
