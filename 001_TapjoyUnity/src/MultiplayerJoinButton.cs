/*
 * Checks that the master server answers before showing the host list. A press starts a coroutine
 * that pings a fixed address while a loading indicator shows, then opens the hosts view only on
 * success. Destroying the component hides any loading indicators left open.
 */
using UnityEngine;
using System.Collections;

public class MultiplayerJoinButton : MonoBehaviour
{	
	private Manager m;
	private GuiManager gui;
	private bool pressed = false;
	
	private void Start()
	{
		Debug.LogError("Is this used?!!!");
	}
	
	public void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			pressed = true;
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;	
			StartCoroutine("pingAndGo");
		}
	}
	
	private IEnumerator pingAndGo()
	{
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
			m.ShowLoading("ping master server", false, false, false);
		
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		Ping tester = new Ping("203.0.113.10");
		
		float oldTime = Time.realtimeSinceStartup;
		// Polls every 0.2 s on real time, so time scale has no effect, and gives up after 5 s.
		while ( !tester.isDone )
		{
			float tt = Time.realtimeSinceStartup;
			if ( (tt - oldTime) > 5.0f ) {
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		
		if(m)
			 m.HideLoading("ping master server");
		
		float t = Time.realtimeSinceStartup;
		// A ping that is still not done here hit the 5 s limit, so only an error is logged.
		if ( !tester.isDone )
		{
			Debug.LogError("ping failed");
			
			GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		}
		else
		{
			PlayerPrefsWrapper.SetString("gameType", "multiplayer");		
			// Only a ping that finished reaches this step, which swaps in the host list view.
			CreatePrefabCommand.Do(new string[] { "multiplayer_hosts" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", "multiplayer_menu");
		}
	}
	
	private void OnDestroy()
	{
		if(Manager.Instance)
			Manager.Instance.HideLoading("Testing MasterServer");
		if(Manager.Instance)
			Manager.Instance.HideLoading("ping master server");
	}
	
#region world_dominator_shit_we_lobbed
	private void DeActivate()
	{
		if(Manager.Instance)
			Manager.Instance.HideLoading("Testing MasterServer");
		if(Manager.Instance)
			Manager.Instance.HideLoading("ping master server");
	}
#endregion world_dominator_shit_we_lobbed
}
