using UnityEngine;

/// <summary>
/// Creates the online room for the chosen track and tells the caller whether Photon took the
/// request: told at once, the screen the caller opens is up when OnJoinedRoom comes.
/// </summary>
public static class ButtonMultiplayerCreate
{
	public static void Create(GameObject caller, string onSucceed, string onFailed)
	{
		NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(PlayerPrefsWrapper.GetString("gameTrack", string.Empty)));
		if (caller != null)
			caller.SendMessage(PhotonNetwork.connectionStateDetailed == ClientState.Joining ? onSucceed : onFailed, SendMessageOptions.DontRequireReceiver);
	}
}
