using System.Collections;
using UnityEngine;

/// <summary>
/// Creates the online room for the chosen track and tells the caller how it went.
/// </summary>
public static class ButtonMultiplayerCreate
{
	public static void Create(GameObject caller, string onSucceed, string onFailed)
	{
		NetworkLobby.Instance.StartCoroutine(CreateRoom(caller, onSucceed, onFailed));
	}

	static IEnumerator CreateRoom(GameObject caller, string onSucceed, string onFailed)
	{
		yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(PlayerPrefsWrapper.GetString("gameTrack", string.Empty)));
		if (caller != null)
			caller.SendMessage(PhotonNetwork.inRoom ? onSucceed : onFailed, SendMessageOptions.DontRequireReceiver);
	}
}
