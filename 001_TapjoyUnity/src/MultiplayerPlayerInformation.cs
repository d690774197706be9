/*
 * Holds each player's multiplayer data in public fields: the Photon player with its score, scene
 * object, state and start position, plus ready, disconnected and server flags.
 */
using UnityEngine;

public class MultiplayerPlayerInformation : MonoBehaviour
{
	public string name;
	public PhotonPlayer player;
	public int score;
	public GameObject playerObject;
	public string state = string.Empty;
	public bool readyToStart;
	public Vector3 startPosition;
	public bool disconnected;
	public bool isServer;
	
	private void Start()
	{
		
	}
	
	private void OnSelectItem()
	{
	}
	
	private void OnUnSelectItem()
	{
		
	}

	private void OnPress(bool pressed)
	{
		if(pressed)
		{
		}
	}
}
