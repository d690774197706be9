using UnityEngine;

/// <summary>
/// The countdown shown before the room's game starts; hidden when the master client changes.
/// </summary>
public class ServerCountStart : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
