/*
 * Toggles a window on click by playing one Windscreen_Close animation forward to close it and
 * backward to open it. When connected through Photon, only the owner of the parent
 * NetworkRigidbody keeps the collider clickable. Each toggle made by the owner is sent by RPC to
 * the other clients.
 */
using UnityEngine;

public class FreeWillyWindow : MonoBehaviour 
{
	public	Animation	windowAnim;
	
	private	bool		isClosed = false;
	private	NetworkRigidbody	rigid;
	private	NetworkRigidbody	car;
	
	void Start () 
	{
		rigid = GetComponentInParent<NetworkRigidbody>();
		if (PhotonNetwork.connected)
		{
			if (!rigid.IsMine)
			{
				collider.enabled	= false;
			}
		}
	}
	
	public	void	OpenWindow()
	{
		Debug.Log("Stop animation Windscreen_Close");
		
		// Playing backward from time zero would end at once, so the clip is first moved to its
		// end.
		if (windowAnim["Windscreen_Close"].time == 0f)
		{
			windowAnim["Windscreen_Close"].time = windowAnim["Windscreen_Close"].length;
		}
		
		windowAnim["Windscreen_Close"].speed = -1f;
		windowAnim.Play("Windscreen_Close");
		isClosed = false;
		
		if (rigid != null)
		{
			if (PhotonNetwork.connected)
			{
				if (rigid.photonView.isMine)
				{
					rigid.photonView.RPC("openWeelyWindow", PhotonTargets.Others);
				}
			}
		}
	}
	
	public	void	CloseWindow()
	{
		Debug.Log("Play animation Windscreen_Close");
		
		windowAnim["Windscreen_Close"].speed = 1f;
		windowAnim.Play("Windscreen_Close");
		isClosed = true;
		
		if (rigid != null)
		{
			if (PhotonNetwork.connected)
			{
				if (rigid.photonView.isMine)
				{
					rigid.photonView.RPC("closeWeelyWindow", PhotonTargets.Others);
				}
			}
		}
	}

	void OnMouseDown()
	{
		if (car == null)
		{
			car	= gameObject.GetComponentInParent<NetworkRigidbody>();
		}
		
		if (isClosed)
		{
			OpenWindow();
		}
		else
		{
			CloseWindow();
		}
	}
}
