using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The waiting room's Start/Ready press: the player tells the room it is ready; the master client
/// also starts the room's game on the track for every player.
/// </summary>
public static class LoadPhotonLevelCommand
{
	public static void Load(string track)
	{
		Hashtable ready = new Hashtable();
		ready["readyToStart"] = true;
		PhotonNetwork.player.SetCustomProperties(ready);
		if (!PhotonNetwork.isMasterClient)
		{
			NetworkLobby.Instance.NextState("ReadyToStart");
			return;
		}
		Hashtable room = new Hashtable();
		room["gameTrack"] = track;
		PhotonNetwork.room.SetCustomProperties(room);
		NetworkLobby.Instance.NextState("DoStartGame");
	}
}
