using UnityEngine;

/// <summary>
/// The kick button of a waiting-room row: only the master client sees it, on the other players'
/// rows, and a click closes that player's connection to the room.
/// </summary>
public class PhotonCickPlayer : MonoBehaviour
{
	PhotonPlayerInformation info;

	public void Set(PhotonPlayerInformation info)
	{
		this.info = info;
		gameObject.SetActive(PhotonNetwork.isMasterClient && info.player != PhotonNetwork.player);
	}

	void OnClick()
	{
		if (info != null && PhotonNetwork.isMasterClient && info.player != PhotonNetwork.player)
			PhotonNetwork.CloseConnection(info.player);
	}
}
