/*
 * Server-list entry that pings the master server IP under a loading overlay when clicked. It shows
 * the join button only if the ping completes within about ten seconds.
 */
using UnityEngine;
using System.Collections;

public class PhysicalServerInformation : MonoBehaviour 
{
	public string masterServerIP = System.String.Empty;
	public int masterServerPort;
	public string facilatorIP = System.String.Empty;
	public int facilatorPort;
	public UIGridSelected grid;
	private NetworkLobby lobby;
	public GameObject joinButton;
	public int sentRate = 30;
	public string Namelabel = "Server";
	
	void Start () 
	{
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
	}
	public void Init()
	{
	    // Namelabel becomes the text key of the child named "hostLabel"; if that child is missing,
	    // this line throws.
	    var label = transform.FindChild("hostLabel").GetComponent<UILabelDynamic>();
	    label.TextKey = Namelabel;
	}
	IEnumerator testAndChange()
	{
		if(grid != null )
			grid.ForceSelected(gameObject);
				
		var m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
			m.ShowLoading("ping master server");
		
		Ping tester = new Ping(masterServerIP);
		var oldTime = Time.realtimeSinceStartup;
		// Polls once a second against real time, so the wait ends when the ping finishes or when
		// more than 10 seconds have passed, whichever comes first.
		while(!tester.isDone)
		{
			var newTime = Time.realtimeSinceStartup;
			if(newTime - oldTime > 10)
				break;
			yield return new WaitForSeconds(1);
		}	
		
		if(m)
			m.HideLoading("ping master server");
		
		var t = Time.realtimeSinceStartup;
		
		if(tester.isDone == false)
		{
			Debug.LogError("ping failed");
			var gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		}
		else
		{		
			if(lobby)
			{
			}
			else
			{
				var gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			}	
	
			joinButton.SetActiveRecursively(true);
		}			
	}
	void OnClick()
	{
		var m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
			m.HideLoading("ping master server");
		
		// The button is hidden first and the coroutine is restarted by name. Repeated clicks
		// therefore never leave two pings running, and the button returns only after a fresh
		// success.
		joinButton.SetActiveRecursively(false);
		StopCoroutine("testAndChange");
		StartCoroutine("testAndChange");
	}
	void OnSelectItem()
	{
	}
	void OnUnSelectItem()
	{		
	}
	
	void OnDestroy()
	{
	}
}
