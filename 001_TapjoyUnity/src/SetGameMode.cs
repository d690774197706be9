/*
 * Picks the game mode for the scene and enables the matching initializer component on the same
 * GameObject, then later starts that mode and handles pausing. Start reads the saved
 * "gameLogicType" string, defaulting to "time" and replaced by "multiplayer" whenever Photon is
 * connected, maps it onto GameMode and calls switchTo. StartGame dispatches to the initializer's
 * start method and turns on controls. Time scale is reset to 1 on Awake and OnDestroy, and
 * TogglePause freezes time only when offline.
 */
using UnityEngine;

public class SetGameMode : MonoBehaviour
{

   
    public enum GameMode
    {
        FreeMode,
        TimetrialMode,
        MultiplayerMode,
        PathMode
    }

    /// <summary>
    /// Set in Start from the saved string; an unrecognized string leaves the inspector value in
    /// place.
    /// </summary>
    public GameMode currentGameMode;

    private InitializeFreeMode freeModeScript;
    private InitializeMultiplayerTimeTrialMode multiplayerModeScript;
    private InitializeSystem pathModeScript;
    private InitializeTimeTrialMode timetrialModeScript;
    private RelayGUIInput relayGUIScript;

    public UIImageButton skipIntroButton;
    public UIImageButton startMultButton;

    private static SetGameMode _instance;

    /// <summary>
    /// Lazily finds the first SetGameMode in the scene and caches it; it is null when none exists.
    /// </summary>
    public static SetGameMode instance
    {
        get
        {

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SetGameMode)) as SetGameMode;
            }
            return _instance;
        }
    }

    void Awake()
    {
        Time.timeScale = 1f;
        // Resume in TogglePause restores this value offline, so it starts at 1 for each scene.
        Settings.DirectorTimeScale = 1;
    }

    void OnDestroy()
    {
        // Time runs normally after the scene ends, even if it ended while paused.
        Time.timeScale = 1f;
    }


	void Start () {
       
        // Each set method dereferences its own component, so the one for the chosen mode must be
        // on this GameObject.
        freeModeScript = GetComponent<InitializeFreeMode>();
        multiplayerModeScript = GetComponent<InitializeMultiplayerTimeTrialMode>();
        pathModeScript = GetComponent<InitializeSystem>();
        timetrialModeScript = GetComponent<InitializeTimeTrialMode>();
        relayGUIScript = GetComponent<RelayGUIInput>();


        string str = PlayerPrefsWrapper.GetString( "gameLogicType","time" );
        
        // Connected clients always use multiplayer, whatever was saved.
        if( PhotonNetwork.connected ) { str = "multiplayer"; }
        Debug.Log( "gameLogicType: " + str );

        if(str == "free" ) currentGameMode= GameMode.FreeMode;
        else if( str == "time" )  currentGameMode= GameMode.TimetrialMode;
        else if (str == "path") currentGameMode = GameMode.PathMode;
        else if (str == "multiplayer") currentGameMode = GameMode.MultiplayerMode;
        
        switchTo( currentGameMode );

        // The camera of the object named "MainCamera" is handed to the distortion and reflection
        // effects when they exist.
        GameObject MAIN = GameObject.Find("MainCamera");
        DistortionMobileCamera distortionCamera = (DistortionMobileCamera)FindObjectOfType(typeof(DistortionMobileCamera));
        if (distortionCamera)
            distortionCamera.mainCamera = MAIN.camera;

        ReflectionCamera reflectionCamera = (ReflectionCamera)FindObjectOfType(typeof(ReflectionCamera));
        if (reflectionCamera)
            reflectionCamera.currentCamera = MAIN.camera;

        
        
	}
	
    public void switchTo(GameMode gm){
        switch (gm)
        {
            case GameMode.FreeMode:
                setFreeMode();
                break;
            case GameMode.TimetrialMode:
                setTimetrialMode();
                break;
            case GameMode.PathMode:
                setPathMode();
                break;
            case GameMode.MultiplayerMode:
                setMultiplayerMode();
                break;
        }
        
    }
    
    public void setFreeMode()
    {
        freeModeScript.enabled = true;
        // Free, time-trial and path modes show the skip-intro button and hide the multiplayer
        // start button; multiplayer does the reverse.
        skipIntroButton.gameObject.SetActiveRecursively(true);
        startMultButton.gameObject.SetActiveRecursively(false);
    }

    public void setTimetrialMode()
    {
        timetrialModeScript.enabled = true;
        skipIntroButton.gameObject.SetActiveRecursively(true);
        startMultButton.gameObject.SetActiveRecursively(false);
    }     

    public void setMultiplayerMode()
    {
        multiplayerModeScript.enabled = true;
        skipIntroButton.gameObject.SetActiveRecursively(false);
        startMultButton.gameObject.SetActive(true);
        // Only the master client sends PreStartMultiplayerMode; without RequireReceiver options,
        // Unity logs an error if nothing on this GameObject handles it.
        if (PhotonNetwork.isMasterClient)
        {
            gameObject.SendMessage("PreStartMultiplayerMode"); 
        }
    }   

    public void setPathMode()
    {
        skipIntroButton.gameObject.SetActiveRecursively(true);
        startMultButton.gameObject.SetActiveRecursively(false);
        pathModeScript.enabled = true;
    }

    /// <summary>
    /// Starts the mode chosen in Start, then enables controls and hides the skip-intro button.
    /// </summary>
    public void StartGame()
    {
        switch (currentGameMode)
        {
            case GameMode.FreeMode:
                freeModeScript.StartFreeMode();
                break;
            case GameMode.TimetrialMode:
                timetrialModeScript.StartTimetrialMode();
                break;
            case GameMode.PathMode:
                pathModeScript.StartPathMode();
                break;
            case GameMode.MultiplayerMode:
                multiplayerModeScript.StartMultiplayerMode();
                break;
        }
        relayGUIScript.enableControls = true;
        skipIntroButton.gameObject.SetActiveRecursively(false);
        
    }

    public bool TogglePause()
    {
        // Director mode is toggled on every call, before the pause state is known.
        if (Director.instance != null && RelayGUIInput.instance != null)
        {
            RelayGUIInput.instance.ToggleDirectorMode();
        }

        // Holds the new paused state to return; without a CarMain on this GameObject nothing is
        // paused and false comes back.
        bool newPauseValue = false;
        CarMain carMain = gameObject.GetComponent<CarMain>();
        if (carMain != null)
        {
            if (!carMain.gamePaused)
            {
                newPauseValue = true;
                carMain.gamePaused = true;
                carMain.isSlowMo = false;
                // Offline the whole simulation stops; online time keeps running for the other
                // players and only the rigidbodies this client owns are paused.
                if(!PhotonNetwork.connected) Time.timeScale = 0;
                if (!PhotonNetwork.connected && RelayGUIInput.instance != null)
                    RelayGUIInput.instance.ToggleSlowMo();
                NetworkRigidbody[] netRigs = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
                for (int i = 0; i < netRigs.Length; i++)
                {
                    if (netRigs[i].IsMine)
                        netRigs[i].Pause();
                }
            }
            else
            {
                newPauseValue = false;
                carMain.gamePaused = false;
                carMain.isSlowMo = false;

		        // Offline, resuming restores Settings.DirectorTimeScale (1 after Awake) rather
		        // than a fixed 1.
		        if(!PhotonNetwork.connected) Time.timeScale = Settings.DirectorTimeScale;

                if (RelayGUIInput.instance != null)
                    RelayGUIInput.instance.slowmoButton.MakeEnabled();
                NetworkRigidbody[] netRigs = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
                for (int i = 0; i < netRigs.Length; i++)
                {
                    if (netRigs[i].IsMine)
                        netRigs[i].Resume();
                }
            }
            // The pause menu follows the final gamePaused flag.
            if (GUIManager.instance != null)
                GUIManager.instance.ShowHidePauseMenu(carMain.gamePaused);
        }
        return newPauseValue;
    }

    void PauseGame()
    {
        // Toggles pause and discards the returned state.
        bool p = TogglePause();
    }
}
