/*
 * A button for one difficulty in a draggable menu grid. Start titles its page from the difficulty
 * data at its index, and the first button may select and commit itself at once. OnClick needs two
 * clicks: the first selects the button in the grid's UIGridSelected, and the second stores the
 * difficulty. For single player it then hides the menu and loads the saved track. For multiplayer
 * the pingAndGo coroutine pings a server, sets the match time and asks ButtonMultiplayerCreate to
 * create the game, which reports back through the two handler methods named to it.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class DifficultyButton : MonoBehaviour 
{
	public int index;
	
	public DifficultyButton right;
	public DifficultyButton left;
	UIGridSelected uiGridSelected;
	// Use this for initialization
	void Start () 
	{
		if (index==0)
		{
			string gameMode =  PlayerPrefsWrapper.GetString("gameDifficulty" , string.Empty);
			DifficultyData dd = DifficultyListData.GetDataAt(0);
			gameMode = dd.name;
		}
		// get the page info or create it
		PageInfo pi  = gameObject.GetComponent<PageInfo>();
		
		if (pi == null)
		{
			pi = gameObject.AddComponent<PageInfo>();
		}
		DifficultyData data = DifficultyListData.GetDataAt(index);
		pi.Title = data.readableName;
		
		
		UIDragCamera dcamera = GetComponent<UIDragCamera>();
			
		// Start needs a UIDragCamera on this object whose draggable camera carries the
		// UIGridSelected that OnClick relies on.
		uiGridSelected = dcamera.draggableCamera.GetComponent<UIGridSelected>();
		
		// in the case multi player select medium 
		if (index == 0 )
		{
			string gameMode =  PlayerPrefsWrapper.GetString("gameMode" , string.Empty);
			string gameType =  PlayerPrefsWrapper.GetString("gameType" , string.Empty);

			if (gameType == "multiplayer" || gameMode == "Free Mode")
			{
				// Marking this button selected first lets OnClick pass its selection check and
				// commit straight away, with no second click.
				uiGridSelected.Selected = gameObject;
				OnClick();
				
				Camera[] cams = gameObject.transform.root.gameObject.GetComponentsInChildren<Camera>();
				
				foreach(Camera c in cams)
					c.enabled = false;
			}
		}
	}
	
	void OnClick()
	{
		// A click on a button that is not yet selected only selects it; only a click on the
		// already selected button commits the choice.
		if (uiGridSelected.Selected != gameObject)
		{
			uiGridSelected.Selected = gameObject;
			return;
		}
			
		
		DifficultyData data = DifficultyListData.GetDataAt(index);
		
		if (data!=null)
		{
			PlayerPrefsWrapper.SetString("gameDifficulty" , data.name);
			PlayerPrefsWrapper.Save();
			
			string gameType =  PlayerPrefsWrapper.GetString("gameType" , string.Empty);
			if (gameType == "multiplayer")
			{
				// check ping
				StopCoroutine("pingAndGo");
				// Stopping by name first keeps at most one ping coroutine running when the button
				// is clicked again.
				StartCoroutine("pingAndGo");
			}
			else if (gameType == "single player")
			{
				// no player
				transform.root.gameObject.SetActiveRecursively(false);
				
				enabled = false;
				
				string levelName = PlayerPrefsWrapper.GetString("gameTrack");
				ProgressLoadingLevel.loadLevel(levelName , false);
				
				Debug.Log("Go is called ");
				return;
				
				 
			}
		} else
		{
			Debug.LogError("ModeButton wrong mode data");
		}
	}
	    // wait for ping to the server ,if ping does not finish within 5 seconds the server is down 
    IEnumerator  pingAndGo()
    {
		Manager m = GameObject.FindObjectOfType(typeof(Manager)) as Manager;
		if (m)
			m.ShowLoading("ping master server" , false , false , false);
		
		NetworkLobby lobby = GameObject.FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		
		Ping tester = new Ping("203.0.113.10");
		// wait till ping done or 5 sec 
		float oldTime = Time.realtimeSinceStartup;
		// The timeout is checked only once per second, so the wait can run up to about a second
		// past five seconds.
		while (!tester.isDone)
		{
			float currentTime =  Time.realtimeSinceStartup;
			if (currentTime - oldTime>5f)
			{
				break;
			}
			yield return new WaitForSeconds(1.0f);
		}
		if (m)
			m.HideLoading("ping master server");
		float currentT =  Time.realtimeSinceStartup;
		
		// On timeout the ping is dropped and the player stays on this screen.
		if (!tester.isDone)
		{
			Debug.LogError("ping failed");
			GuiManager gui = GameObject.FindObjectOfType(typeof(GuiManager)) as GuiManager;
			tester.DestroyPing();
		}else
		{
			
				string mode =  PlayerPrefsWrapper.GetString("gameDifficulty" , string.Empty);
			
				// gameTime is in seconds: Hard 300, Medium 600, Easy 900. Any other name leaves
				// the earlier value.
				if (mode=="Hard")
				{		
					PlayerPrefsWrapper.SetInt("gameTime" ,5 * 60);
					PlayerPrefsWrapper.Save();
				}
				else if (mode=="Medium")
				{	
					PlayerPrefsWrapper.SetInt("gameTime" ,10 * 60);
					PlayerPrefsWrapper.Save();
				}
				else if (mode=="Easy")
				{
					PlayerPrefsWrapper.SetInt("gameTime" , 15 * 60);
					PlayerPrefsWrapper.Save();
				}
				
				// This object and the names of the two handlers below are passed in for the
				// success and failure callbacks.
				ButtonMultiplayerCreate.Create(gameObject,"createMultiplayerSucceed" , "createMultiplayerFailed");
		}
    }
	
	void createMultiplayerSucceed()
	{
		// Replaces the last entry in the MainMenuView pool with the players menu, dependent on
		// multiplayer_menu.
		CreatePrefabCommand.Do(new string[] {"multiplayer_players"} , AddToPoolProperty.AddType.ReplaceLast , "MainMenuView", "multiplayer_menu");
	}
	
	void createMultiplayerFailed()
	{
		
	}
	
	void OnSelectItem () 
	{
	}
	void OnUnSelectItem()
	{
	}
	
	void OnDestroy()
	{
		// Hides the loading overlay in case the object is destroyed while pingAndGo is still
		// showing it.
		Manager m = GameObject.FindObjectOfType(typeof(Manager)) as Manager;
		if (m)
			m.HideLoading("ping master server");
	}
	
}
