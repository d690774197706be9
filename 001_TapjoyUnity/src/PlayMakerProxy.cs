/*
 * Runs the intro before a race: a camera fly-in to the player's car, an optional tutorial pause,
 * then a timed 3-2-1-Go countdown that starts the game and restores the in-race buttons. Start
 * hides the GUI and runs Initialize, which turns off the camera's scripts and parks the camera.
 * StartFlyBy tweens the camera to the car. StopFlyBy is reached from the tween's completion when
 * there is no tutorial, or from Return while the tutorial shows, and leads through HidePathSprite
 * to EnableCamera and the chain Show3, Show2, Show1, ShowGo, Hide321Go. Each link stops running
 * coroutines before starting the next, so only one chain runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayMakerProxy : MonoBehaviour {
    /// <summary>
    /// While this object is active in the hierarchy, Return skips the intro in Update; when it is
    /// assigned, the fly-in ends in EnableCamera and the countdown waits for StopFlyBy.
    /// </summary>
    public GameObject tutorialObject;


    
    public string _0______________________________________________;
    
    public string GLOBALS_________________________________________;
    
    [HideInInspector]
    public GameObject AnimationObject;
    /// <summary>
    /// Its world position is written into the camera's localPosition, which matches a world
    /// placement only when MainCamera's parent has no offset, rotation or scale.
    /// </summary>
    public Transform camStartPosition;
    public GameObject MainCamera;
    public GameObject SkipIntroButton;
    public GameObject CameraButton;

    /// <summary>
    /// Countdown sprites; each countdown step activates exactly one of these five and deactivates
    /// the rest.
    /// </summary>
    public GameObject sprite3;
    public GameObject sprite2;
    public GameObject sprite1;
    public GameObject spriteGo;
    public GameObject spriteGoFootball;

    [HideInInspector]
    public GameObject storePlayerCar;
    public GameObject rankObject;

    public bool isDriftWar = false;
    /// <summary>
    /// When true, Show3 leaves the GUI and the slowmo, nos and drone buttons as they are.
    /// </summary>
    public bool isMulti;
    /// <summary>
    /// In free mode Show3 decides whether tyres can burst and shows the car health display.
    /// </summary>
    public bool isFreemode;
    /// <summary>
    /// A watcher never gets the director button back in Hide321Go.
    /// </summary>
    public bool isWatcher;
    /// <summary>
    /// Set in Start for rooms whose RoomType is "Free"; ShowGo then reveals the change-target
    /// button.
    /// </summary>
    public bool isHangout;

    
    
    /// <summary>
    /// Set in Awake, so with several instances this refers to the one that woke last.
    /// </summary>
    public static PlayMakerProxy Instance;

    /// <summary>
    /// Cached in Start and reused in ShowGo; Show3 looks up its own GUIManager.
    /// </summary>
    private GUIManager gm;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        gm = FindObjectOfType<GUIManager>();
        if(gm) gm.showGUI(false);
        Debug.Log("Start");
        StopAllCoroutines();
        // Initialize never yields, so StartCoroutine runs it to its end right here and
        // promodeButton is assigned before Start continues.
        StartCoroutine(Initialize());

        if(gm) gm.ChangeTargetButton.gameObject.SetActive(false);

        // Only the exact string "Free" marks a hangout; other or missing values leave isHangout
        // unchanged.
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("RoomType"))
        {
            string roomType = (string)PhotonNetwork.room.customProperties["RoomType"];
            if (roomType == "Free")
            {
                isHangout = true;
            }
        }
    }

    public void StartFlyBy()
    {
        if (tutorialObject) tutorialObject.SetActive(true);
        Debug.Log("StartFlyBy");
        // Stops any coroutine chain still running, so a repeated call leaves only the new fly-in.
        StopAllCoroutines();
        StartCoroutine( MoveToCar() );
    }

    public void StopFlyBy()
    {
        if (tutorialObject) tutorialObject.SetActive(false);
        Debug.Log("StopFlyBy");
        // iTween.Stop with no arguments stops every tween in the scene, leaving the camera
        // wherever the fly-in had got to.
        iTween.Stop();
        StopAllCoroutines();
        StartCoroutine( HidePathSprite() );
    }

    IEnumerator Initialize()
    {
        Debug.Log("Initialize");


        // Without a camera nothing is disabled and promodeButton stays unassigned.
        if( MainCamera == null )  { yield break; }

        // Every MonoBehaviour returned for the camera is disabled except DriftCam and BoostCamera,
        // which keep their state; CameraControl is turned back on in EnableCamera.
        MonoBehaviour[] allMono = utiles.getAllComponents<MonoBehaviour>( MainCamera );
        foreach (MonoBehaviour mb in allMono)
        {
            if (mb.GetType() == typeof(Animator)  || mb.GetType() == typeof(DriftCam) || mb.GetType() == typeof(BoostCamera))
            {
                continue;
            }
            else
            if(mb.GetType() != typeof(AudioListener) || mb.GetType() != typeof(Transform) )
            {
                mb.enabled = false;
            }
        }

        if (camStartPosition)
        {
            MainCamera.transform.localPosition = camStartPosition.position;
        }
        // GameObject.Find returns only active objects, so the button must be active at startup;
        // the reference is kept so EnableCamera can show it again in pro mode.
        promodeButton = GameObject.Find("ProMode Button");
        promodeButton.SetActive(false);
    }
    GameObject promodeButton;
    IEnumerator MoveToCar()
    {
        Debug.Log("MoveToCar");

        // These buttons stay hidden during the fly-in; HidePathSprite and Hide321Go bring them
        // back.
        CameraButton.SetActive(false);
        pauseButton.SetActive(false);

        directorButton.SetActive(false);
        MAIN.SendMessage("setCamToPlayer", storePlayerCar, SendMessageOptions.DontRequireReceiver);
        var go = MainCamera;
        // Linear one-shot tween of the camera to the car's world position over tTime seconds (6 by
        // default), starting at once, with the completion message sent to this GameObject.
        var hash = new Hashtable();
        hash.Add("position", storePlayerCar.transform.position);
        hash.Add("time", tTime);
        hash.Add("delay", 0f);
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("looptype", iTween.LoopType.none);
        hash.Add("oncompletetarget", this.gameObject);
        // Without a tutorial the fly-in goes straight into the countdown through StopFlyBy; with
        // one, it only sets up the camera.
        if(tutorialObject == null)
        {
            hash.Add("oncomplete", "StopFlyBy");
        }
        else{
            hash.Add("oncomplete", "EnableCamera");
        }
        
        hash.Add("islocal", false);
        hash.Add("axis", string.Empty);
        iTween.MoveTo(go, hash);
        yield break;
    }

    IEnumerator EnableCamera()
    {
        Debug.Log("EnableCamera");
        // Looked up by the name "MainCamera" under the camera's transform; when found, it is
        // disabled and its local rotation reset.
        LookAtTheTarget lookAtTheTarget = utiles.findChildByName<LookAtTheTarget>(MainCamera.transform, "MainCamera", false);
        if(lookAtTheTarget)
		{
			lookAtTheTarget.enabled = false;
			lookAtTheTarget.transform.localRotation = Quaternion.identity;
		}


        utiles.SetCompnentEnable<CameraControl>(MainCamera, true);


        MainCamera.SendMessage("SwitchToDefaultCam", SendMessageOptions.DontRequireReceiver);

        object isPro;
        // Pro mode applies only when connected, in a room, and the room's proMode property equals
        // boolean true; a missing key or any other value keeps the normal camera.
        if( PhotonNetwork.connected && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.TryGetValue("proMode", out isPro)  && isPro.Equals(true))
        {
            CameraControl camControl = MainCamera.GetComponent<CameraControl>();
            camControl.Target = storePlayerCar.transform;
            camControl.UpdateTarget();

            // This local shadows the CameraButton field and is looked up by name among active
            // objects.
            GameObject CameraButton = GameObject.Find("Camera Button");
            CameraButton.SetActive(false);

            MainCamera.SendMessage("SwitchToDashCam", SendMessageOptions.DontRequireReceiver);

            var game = (InitializeMultiplayerTimeTrialMode)FindObjectOfType(typeof(InitializeMultiplayerTimeTrialMode));

            // The local flag set here makes Hide321Go keep the director button hidden.
            isProMode = true;
            game.isProMode = true;
            RelayMoga.instance.isPro = true;
            CarInterior interior = storePlayerCar.GetComponent<CarInterior>();

            interior.ShowInterior(true);

            directorButton.SetActive(false);

            promodeButton.SetActive(true);
        }
        yield break;
    }

    IEnumerator HidePathSprite()
    {
        Debug.Log("HidePathSprite");
        if (AnimationObject)
        {
            AnimationObject.SendMessage("EndAnimation", SendMessageOptions.DontRequireReceiver);
        }
        
        SkipIntroButton.SetActive(false);
        CameraButton.SetActive(true);
        // Older coroutines are stopped first; EnableCamera never yields, so it finishes inside
        // StartCoroutine before the countdown begins.
        StopAllCoroutines();
        StartCoroutine( EnableCamera() );
        yield return StartCoroutine(Show3());
    }

    IEnumerator Show3()
    {
        var gm = (GUIManager)FindObjectOfType(typeof(GUIManager));
        if (!isMulti)
        {
            if(gm) gm.showGUI(true);

            var rlInput = (RelayGUIInput)FindObjectOfType(typeof(RelayGUIInput));
            if (rlInput.slowmoButton != null) rlInput.slowmoButton.gameObject.SetActive(true);

            if (rlInput.nosButton != null) rlInput.nosButton.gameObject.SetActive(true);
            // The drone button appears only when an object named "HoverCem" exists.
            if (rlInput.droneButton != null && GameObject.Find("HoverCem"))
            {
                rlInput.droneButton.SetActive(true);
            }
        }


        if (isFreemode)
        {
            // Tyres can burst unless the scene has the NoTyreBurst parameter; only then is the
            // CarHealthMobile entry of restoreObjects shown.
            CarVisuals.tyreBurstable = SceneParameters.ParamExist("NoTyreBurst") == false;
            if (CarVisuals.tyreBurstable && gm)
            {
                GameObject  carHealthMobile = System.Array.Find(gm.restoreObjects, (x) => x.name == "CarHealthMobile");

                if (carHealthMobile != null)
                {
                    carHealthMobile.SetActive(true);
                }
            }
        }

        // In a connected football match the countdown waits until every player's levelIsLoaded
        // property is true.
        if (FootballGameController.Instance != null && PhotonNetwork.connected)
        {
            bool allReady = false;
            float waitingTime = 0;
            while (!allReady)
            {
                allReady = true;
                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                {
                    var p = PhotonNetwork.playerList[i];
                    if (!p.customProperties.ContainsKey("levelIsLoaded"))
                    {
                        // A missing key is written as false in the local copy of the properties,
                        // so the cast below works and that player counts as not ready.
                        p.customProperties["levelIsLoaded"] = false;
                    }
                    bool playerIsReady = (bool)p.customProperties["levelIsLoaded"];
                    if (!playerIsReady)
                    {
                        allReady = false;
                        break;
                    }
                }

                // Polls once a second; waitingTime reaches 11 after the eleventh wait, which
                // exceeds 10, so the countdown goes on after about 11 seconds even if someone
                // never reports ready.
                if(!allReady)
                {
                    GuiManager.ShowWaitingOtherPlayers();
                    yield return new WaitForSeconds(1f);
                    waitingTime++;
                    if(waitingTime > 10)
                    {
                        // assume some peer has disconnected
                        break;
                    }
                }
                else
                {
                    break;
                }
                
            }
        }

        Debug.Log("Show3");
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(true);
        // Each step shows its sprite for one second; the next step is started after
        // StopAllCoroutines, so the chain keeps going.
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine(Show2());
    }

    IEnumerator Show2()
    {
        Debug.Log("Show2");
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(false);
        sprite2.SetActive(true);
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine(Show1());
    }

    IEnumerator Show1()
    {
        Debug.Log("Show1");
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(true);
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine( ShowGo() );
    }

    void playAudio(string clipname)
    {
        // Plays the first AudioSource on spriteGo whose clip name equals clipname; with no match
        // nothing plays.
        var auds = spriteGo.GetComponents<AudioSource>();
        foreach (var aud in auds)
        {
            if (aud.clip.name == clipname)
            {
                aud.Play();
                break;
            }
        }
    }

    IEnumerator ShowGo()
    {
        Debug.Log("ShowGo");
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        if (FootballGameController.Instance != null)
        {
            spriteGo.SetActive(false);
            spriteGoFootball.SetActive(true);
        }
        else
        {
            spriteGoFootball.SetActive(false);
            spriteGo.SetActive(true);
        }

        // MAIN is told to start the game as Go appears, one second before Hide321Go clears the
        // sprites.
        MAIN.SendMessage("StartGame", SendMessageOptions.DontRequireReceiver);
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();

        if (isHangout && gm)
		{
			gm.ChangeTargetButton.gameObject.SetActive(true);
		}

        yield return StartCoroutine( Hide321Go() );
    }

    IEnumerator Hide321Go()
    {
        Debug.Log("Hide321Go");
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        
        StopAllCoroutines();
        
        pauseButton.SetActive(true);
        // The director button stays hidden in pro mode and for watchers.
        if(isProMode == false && isWatcher == false)
        {
            directorButton.SetActive(true);
        }

        if (FootballGameController.Instance != null)
        {
            // In football the camera is aimed at the local player's ball and the team ranking
            // refreshed; without a ball only an error is logged.
            if(NetworkBall.MyBall != null)
            {
                CamSmoothLookAtFromPos camLookAt = FindObjectOfType<CamSmoothLookAtFromPos>();
                camLookAt.SetTarget(NetworkBall.MyBall.transform);
    
                MainCamera.SendMessage("SwitchToPathLook2", SendMessageOptions.DontRequireReceiver);   

                if ( InitializeMultiplayerTimeTrialMode.instance != null){
                InitializeMultiplayerTimeTrialMode.instance.updateTeamRank();
                }
            }
            else{
                Debug.LogError(" NetworkBall.MyBall is null ???");
            }
        }
        yield break;
    }

    /// <summary>
    /// Same sprite states as the timed steps, set directly with no waits and no StartGame message.
    /// </summary>
    public void ShowCounter3()
    {
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(true);
    }

    public void ShowCounter2()
    {
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(false);
        sprite2.SetActive(true);
    }

    public void ShowCounter1()
    {
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(true);
    }

    public void ShowCounterGo()
    {
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        if (FootballGameController.Instance != null)
        {
            spriteGo.SetActive(false);
            spriteGoFootball.SetActive(true);
        }
        else
        {
        spriteGoFootball.SetActive(false);
        spriteGo.SetActive(true);

        }
   }

    public void HideCounters()
    {
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
    }

    

    public string _1______________________________________________;
    
    public string _Initialize;
    
    public string _2______________________________________________;
    
    public string _MoveToCar;
    public GameObject pauseButton;
    public GameObject directorButton;
    public GameObject MAIN;
    
    public string _4______________________________________________;
    
    public string _EnableCamera;
    public bool isProMode;
    
    public string _3______________________________________________;
    
    public string _HidePathSprite;
    
    
    public string _5______________________________________________;
    
    public string _Show3;
    
    
    public string _6______________________________________________;
    
    public string _Show2;
    
    
    public string _7______________________________________________;
    
    public string _Show1;
    
    
    public string _8______________________________________________;
    
    public string _ShowGo;
    
    
    public string _9______________________________________________;
    
    public string _Hide321Go;
    /// <summary>
    /// Duration in seconds of the camera fly-in tween.
    /// </summary>
    public float tTime = 6f;

	void Update () {
        if (tutorialObject != null && tutorialObject.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                // Clears the UI selection, then StopFlyBy hides the tutorial and starts the
                // countdown.
                UICamera.selectedObject = null;
                StopFlyBy();
            }
        }
	}
}
