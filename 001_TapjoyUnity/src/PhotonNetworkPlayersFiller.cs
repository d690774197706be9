using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players of the waiting room: a row (a copy of the inactive row template) for each player
/// of the room, refreshed when a player comes, goes, changes its properties or leads the room.
/// </summary>
public class PhotonNetworkPlayersFiller : MonoBehaviour
{
	public GameObject row;

	Dictionary<PhotonPlayer, PhotonPlayerInformation> rows = new Dictionary<PhotonPlayer, PhotonPlayerInformation>();

	void Start()
	{
		Fill();
	}

	void OnJoinedRoom()
	{
		Fill();
	}

	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		Fill();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		Fill();
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndChanges)
	{
		Fill();
	}

	void OnMasterClientSwitched(PhotonPlayer master)
	{
		Fill();
	}

	void Fill()
	{
		List<PhotonPlayer> players = new List<PhotonPlayer>(PhotonNetwork.playerList);
		foreach (PhotonPlayer gone in new List<PhotonPlayer>(rows.Keys))
			if (!players.Contains(gone))
			{
				Destroy(rows[gone].gameObject);
				rows.Remove(gone);
			}
		foreach (PhotonPlayer player in players)
		{
			PhotonPlayerInformation info;
			if (rows.TryGetValue(player, out info))
			{
				info.Set(player);
				continue;
			}
			GameObject go = (GameObject)Instantiate(row);
			go.name = player.name;
			go.transform.parent = transform;
			go.SetActive(true);
			info = go.GetComponent<PhotonPlayerInformation>();
			info.Set(player);
			go.GetComponent<PhotonUpdatePlayerIcon>().Fix();
			rows[player] = info;
		}
	}
}
