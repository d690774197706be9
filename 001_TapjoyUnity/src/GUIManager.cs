/*
 * Runs the in-game HUD. It hides and restores the listed HUD objects around the pause menu,
 * switches chat panels by session role, shifts anchored widgets while an ad is open, and pauses or
 * resumes screen recording. On pause, saveInGameGUI fills restoreObjectList with each object's
 * current active state. On resume, restoreInGameGUI replays that state, so a pause call must come
 * before the matching resume for anything to be restored. Start creates that dictionary and starts
 * a coroutine that waits for the chat view before setting up its labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Cached by the instance getter on first use.
	/// </summary>
	private static GUIManager _instance ;
   public GameObject settingsPrefab;
   public GameObject pauseMenuObject;
   public GameObject leaderboardMenuObject;
	public GameObject everyplaybutton;
	/// <summary>
	/// Top-level HUD objects that pause hides and resume restores; showGUI and showWatcherGUI also
	/// look up children of this array by exact name.
	/// </summary>
	public GameObject[] restoreObjects = null;
	/// <summary>
	/// Maps each object from restoreObjects to its activeSelf at the moment of pausing.
	/// </summary>
	Dictionary<GameObject, bool> restoreObjectList = null;
	
	/// <summary>
	/// Holds the last flag passed to ShowHideePauseMenu; OnEscape reads it to choose between
	/// pausing and opening the main menu.
	/// </summary>
	public bool   pauseGame;
	
	public GameObject xpAnimation;
	
	public GameObject directorButton;
	
	public GameObject proModeButton;
	
	public GameObject raceTimerButton;
	public GameObject likesAnimation;
	public GameObject CameraButton;
	
	public UILabel likeLabel;
	
	public UIAnchor[] widgetsToMoveForAd;
	
	public static GUIManager instance
	{
		get
		{
			// Unity's overloaded == treats a destroyed object as null, so the lookup also runs
			// again after the cached manager is destroyed.
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GUIManager>() ;
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Sets every listed anchor's y relative offset to -0.1; OnAdClose sets it to 0, so any other y
	/// offset set earlier is replaced rather than restored.
	/// </summary>
	public void OnAdOpen()
	{
		foreach (UIAnchor anchor in widgetsToMoveForAd)
		{
			anchor.relativeOffset.y = -0.1f;
		}
	}
	
	public void OnAdClose()
	{
		foreach (UIAnchor anchor in widgetsToMoveForAd)
		{
			anchor.relativeOffset.y = 0;
		}
	}
	
	public GameObject hangoutChat;
	
	public GameObject spectatorChat;
	
	public ChangeTarget ChangeTargetButton;
	
	/// <summary>
	/// The race timer is switched off first and switched back on only for a hangout. A hangout
	/// shows hangout chat and the timer, a watcher gets spectator chat without the timer, and any
	/// other role leaves both chats untouched.
	/// </summary>
	public void EnableChat()
	{
		if (PlayMakerProxy.Instance == null)
		{
			PlayMakerProxy.Instance = FindObjectOfType<PlayMakerProxy>();
		}
		raceTimerButton.SetActive(false);
		if (PlayMakerProxy.Instance != null)
		{
			if (PlayMakerProxy.Instance.isHangout)
			{
				hangoutChat.SetActive(true);
				raceTimerButton.SetActive(true);
			}
			else if (PlayMakerProxy.Instance.isWatcher)
			{
				spectatorChat.SetActive(true);
			}
		}
	}
	
	public void DisableChat()
	{
		hangoutChat.SetActive(false);
		spectatorChat.SetActive(false);
	}
	
	void Start()
	{
		restoreObjectList = new Dictionary<GameObject, bool>();
		
		// True only when a chat room exists and its type is Game.
		bool isGame = ChatRoom.Instance != null && ChatRoom.Instance.roomType == ChatRoom.RoomType.Game;
		
		StartCoroutine(initChat(isGame));
	}
	
	/// <summary>
	/// Polls once a second until the chat view exists, then disables its large collider and shows
	/// the game chat label for game rooms or the global label otherwise.
	/// </summary>
	IEnumerator initChat(bool isGame)
	{
		while(ChatView.instance == null)
		{
			yield return new WaitForSeconds(1);
		}
		ChatView.instance.bigChatCollider.enabled = false;
		ChatView.instance.GlobalChatLabel.gameObject.SetActive(!isGame);
		ChatView.instance.GameChatLabel.gameObject.SetActive(isGame);	
	}
	    
	/// <summary>
	/// Toggles up to five HUD objects matched by exact name in restoreObjects; a name with no match
	/// is skipped.
	/// </summary>
	public void showGUI(bool isVisible)
	{
		GameObject objInstance = null;	
    	objInstance = Array.Find(restoreObjects, x => x.name == "Anchor - Bottom Left - CarControls");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Anchor - Bottom Right - CarControls");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Speedometer");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Anchor - FPS");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
				
		objInstance = Array.Find(restoreObjects, x => x.name == "Anchor - Director");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
	}
	
	/// <summary>
	/// Speedometer and FPS follow isVisible, while the director and camera buttons are hidden on
	/// every call. Each visible call loads the WatcherGui prefab and creates another instance of
	/// it.
	/// </summary>
	public void showWatcherGUI(bool isVisible)
	{
		
		GameObject objInstance = null;	
		
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Speedometer");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Anchor - FPS");
        if (objInstance != null)
        {
            objInstance.SetActive(isVisible);
        }  
		
		directorButton.SetActive(false);
		
		objInstance = Array.Find(restoreObjects, x => x.name == "Camera Button");
        if (objInstance != null)
        {
            objInstance.SetActive(false);
        }  
		
		if (isVisible)
		{
			GameObject canvas = Resources.Load<GameObject>("WatcherGui");
			canvas = Instantiate(canvas) as GameObject;
		}
	}
	
	/// <summary>
	/// Pausing saves and hides the HUD, hides the leaderboard, pauses recording, turns off the
	/// record button's collider and hides chat. Resuming undoes each of these and also destroys any
	/// SettingsRoot object.
	/// </summary>
	public void ShowHidePauseMenu (bool pauseFlag)
	{
		pauseGame = pauseFlag;
		
		if (pauseGame)
		{
			saveInGameGUI();
			
			if (leaderboardMenuObject)
					leaderboardMenuObject.SetActive(false); 
			
			if (EveryplayManager.EnableEveryplay && Everyplay.IsRecording())
			{
				Everyplay.PauseRecording();
			}
			
			if (everyplaybutton != null)
			{
				everyplaybutton.collider.enabled = false ;
			}
			
			DisableChat();
		}
		else
		{
			restoreInGameGUI();
			
			if (leaderboardMenuObject)
					leaderboardMenuObject.SetActive(true);
			
			GameObject settingsRoot = GameObject.Find("SettingsRoot");
			if(settingsRoot != null)
			{
				Destroy(settingsRoot);
			}
			
			EnableChat();
			
			if (EveryplayManager.EnableEveryplay && Everyplay.IsPaused())
			{
				Everyplay.ResumeRecording();
			}
			
			if (everyplaybutton != null)
			{
				everyplaybutton.collider.enabled = true ;
			}
		}
		// Sent on both paths so the MAIN object can reapply control settings; a missing receiver
		// method raises no error.
		GameObject.Find("MAIN").SendMessage("UpdateControlSettings",SendMessageOptions.DontRequireReceiver);
	}
    /// <summary>
    /// Only "hide" does anything: it acts like a press of the pause button; "show" and other values
    /// do nothing.
    /// </summary>
    public void ShowHideSettingMenu(string parameter)
    {
		
		switch (parameter)
		{
			case "hide":
				GameObject.Find("Pause Button").SendMessage("OnClick");	
				break;
			case "show":
				break;
		}
    }
    /// <summary>
    /// Records states before hiding, so the snapshot keeps what was visible before the pause.
    /// </summary>
    private void saveInGameGUI()
    {
		restoreObjectList.Clear();
		restoreObjectList = new Dictionary<GameObject, bool>();
		
		
		foreach (GameObject obj in restoreObjects)
		{
			Traverse(obj);
		}
		
		foreach (KeyValuePair<GameObject, bool> kvp in restoreObjectList)
		{
			kvp.Key.SetActive(false);
		}
		
    }

    /// <summary>
    /// Objects that were inactive before the pause stay inactive after it.
    /// </summary>
    private void restoreInGameGUI()
    {
		
		foreach (KeyValuePair<GameObject, bool> kvp in restoreObjectList)
		{
			kvp.Key.SetActive(kvp.Value);
		}
		
    }
	
	/// <summary>
	/// Records only the object itself, not its children. For duplicates the first recorded state is
	/// kept, and a null entry is logged and skipped.
	/// </summary>
	private void Traverse (GameObject obj)
	{
		if (obj == null)
		{
			Debug.LogError(" obj is null check GUIManager");
			return;
		}
		
		if (!restoreObjectList.ContainsKey(obj))
		{
			restoreObjectList.Add(obj, obj.activeSelf);
		}
	}
    /// <summary>
    /// Not paused: clicks the pause button. Paused: sends OnPress(true) to the main menu button.
    /// </summary>
    private void OnEscape()
    {
        GUIManager _instanceCache =
            FindObjectOfType(typeof(GUIManager)) as GUIManager;
        if (!_instanceCache.pauseGame)
        {
            GameObject pauseButton = GameObject.Find("Pause Button");
            if (pauseButton)
            {
                pauseButton.SendMessage("OnClick");
            }
        }
        else
        {
            GameObject mainMenuButton = GameObject.Find("Main Menu Button");
            if (mainMenuButton)
            {
                mainMenuButton.SendMessage("OnPress", true);
            }
        }
    }
	
	/// <summary>
	/// Stores 0 under ProModeCamera, then deactivates and reactivates the button so its components
	/// run OnDisable and OnEnable again.
	/// </summary>
	void ProModeClicked()
	{
		EncryptedPlayerPrefs.SetInt("ProModeCamera", 0);
		
		proModeButton.SetActive(false);
		proModeButton.SetActive(true);
	}
}
