using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The room list of the online lobby: a row (a copy of the inactive row template) for each room
/// of the lobby whose name holds the filter, fullest first, refreshed when Photon's list changes.
/// </summary>
public class PhotonNetworkHostsFiller : MonoBehaviour
{
	public GameObject row;

	string filter = string.Empty;
	List<PhotonHostIcon> rows = new List<PhotonHostIcon>();
	List<RoomInfo> shown = new List<RoomInfo>();

	public string Filter
	{
		get { return filter; }
		set
		{
			filter = value;
			Fill();
		}
	}

	void Start()
	{
		Fill();
	}

	void OnReceivedRoomListUpdate()
	{
		Fill();
	}

	void Fill()
	{
		List<RoomInfo> rooms = null;
		NetworkLobby.getSortedRoomsList(ref rooms, filter);
		for (int i = 0; i < rooms.Count; i++)
		{
			if (i == rows.Count)
			{
				GameObject go = (GameObject)Instantiate(row);
				go.name = "Room" + i;
				go.transform.parent = transform;
				rows.Add(go.GetComponent<PhotonHostIcon>());
				shown.Add(null);
			}
			rows[i].gameObject.SetActive(true);
			rows[i].setRoom(rooms[i], i, shown[i] != rooms[i]);
			shown[i] = rooms[i];
		}
		// Rows left over are cleared and put away.
		for (int i = rooms.Count; i < rows.Count; i++)
		{
			if (shown[i] == null)
				continue;
			rows[i].setRoom(null, i, false);
			rows[i].gameObject.SetActive(false);
			shown[i] = null;
		}
	}
}
