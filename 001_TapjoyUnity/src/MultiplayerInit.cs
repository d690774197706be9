/*
 * On start, moves any lobby it finds into its "InitState" state; with no lobby it does nothing.
 */
using UnityEngine;

public class MultiplayerInit : MonoBehaviour
{	
	private void Start()
	{
		Debug.LogError("Is this used?!!");
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby) lobby.NextState("InitState");
		else
		{
		}
	}
}
