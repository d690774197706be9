using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RelayGUIInput : MonoBehaviour
{
    /// <summary>
    /// Selects which get*Input reader Update calls and which widgets switchControl shows;
    /// SetControlType maps a stored string onto these names, and Thrustmaster has no string branch
    /// there, so it is reached only through switchControl or InitWheel.
    /// </summary>
    public enum ControlType
    {
        Keyboard,
        Joystick,
        Accelerometer,
        Joypad,
        Steering,
        MotionsStick,
        Moga,
        Thrustmaster
    }

	public enum BaseOrientation
	{
		Portrait,
		LandscapeLeft,
		LandscapeRight
	}

    public bool onDunes = false;
    public bool onRace = false;
    public ControlType currentControl = ControlType.Keyboard;
    /// <summary>
    /// Gates the input half of Update: while false, the consumables still tick but Update returns
    /// before reading input or writing to the car.
    /// </summary>
    private bool _enableControls = false;
    /// <summary>
    /// Turning controls on from off first calls doAccelerate(false), so forward input and the
    /// accelerate slider start at zero instead of carrying an old value.
    /// </summary>
    public bool enableControls
    {
        get
        {
            return _enableControls;
        }
        set
        {
            if (_enableControls == false && value)
            {
                doAccelerate(false);
            }
            _enableControls = value;
        }
    }


    /// <summary>
    /// Last stick or accelerometer vector, written by getJoystickInput and getAccelerometerInput
    /// and read by rotateCamera for its tilt.
    /// </summary>
    public Vector3 filteredVector;

    /// <summary>
    /// Joystick tuning: accToRevFactor is the stick y threshold that separates throttle from
    /// reverse in getJoystickInput, and the two turn factors scale stick x above and below it.
    /// </summary>
    public float accToRevFactor = 0.5f;
    public float accToTurnFactor = 1.0f;
    public float revToTurnFactor = 1.0f;

    public UIImageButton accelerateButton;
    public UIImageButton reverseButton;
    public UIImageButton leftButton;
    public UIImageButton rightButton;
    public UIImageButton handbrakeButton;
    public UIImageButton tilthandbrakeButton;
    public UIImageButton boostButton;
    public UISlider accelerateSlider;
    public UIJoystick  nguiStick;
    public UISteering nguiSteering;
    public UISlider  steeringSlider;

    /// <summary>
    /// Local positions, and the handbrake's scale, of the GUI controls, captured in callStart each
    /// time a car is bound.
    /// </summary>
    private Vector3 CACHEaccelerateButton;
    private Vector3 CACHEreverseButton;
    private Vector3 CACHEleftButton;
    private Vector3 CACHErightButton;
    private Vector3 CACHEhandbrakeButton;
    private Vector3 CACHEhandbrakeButtonScale;
    private Vector3 CACHEboostButton;
    private Vector3 CACHEaccelerateSlider;
    private Vector3 CACHEnguiStick;
    private Vector3 CACHEnguiSteering;
    private Vector3 CACHEsteeringSlider;

    private float cacheAccelerometerSensitivity = 0.0f;
    private float cacheSteeringSensitivity = 0.0f;

    private float accelerometerSensitivity = 0.0f;
    private float steeringSensitivity = 0.0f;
    private float keyboardHorizontalSensitivity = 0.0f;
    private float keyboardVerticalSensitivity = 0.0f;
    private float joypadSensitivity = 0.0f;
    private bool controlFlip = false;
    /// <summary>
    /// autoAccelerate is the stored preference; m_autoAccelerate is its working copy, cleared while
    /// reverse, brake or handbrake is applied and restored on release, and Update passes it to
    /// doAccelerate.
    /// </summary>
    private bool autoAccelerate = false;
    private bool m_autoAccelerate = false;
    /// <summary>
    /// Shared input state written by every reader and do* handler and turned into CarControl inputs
    /// by updateCarControl; steerValue runs from -1 (left) to 1 (right), and keyboard and button
    /// input keep the others between 0 and 1.
    /// </summary>
    private float steerValue = 0.0f;
    private float forwardValue = 0.0f;
    private float reverseValue = 0.0f;
    private float handbrakeValue = 0.0f;
    private float brakeValue = 0.0f;
    private bool flagOutValue = false;
    /// <summary>
    /// Set by the on-screen turn, accelerate, reverse and handbrake handlers; while someLeftBool or
    /// someRightBool is set, keyboard and accelerometer steering leave steerValue alone, and
    /// someHandbrakeBool stops the keyboard overwriting handbrakeValue.
    /// </summary>
    private bool someLeftBool = false;
    private bool someRightBool = false;
    private bool someForwardBool = false;
    private bool someReverseBool = false;
    private bool someHandbrakeBool = false;
    /// <summary>
    /// True while NOS is burning; processNos drains the tank only while it is set.
    /// </summary>
    private bool someBoostBool = false;

    private float lastOnGroundTime = 0.0f;
    private bool shouldStartGrounfTimer = false;

    private CarMain carMain;
    private CarControl currentCarControl;
	public CarSettings currentCarSettings;
    private GameObject currentCarObject;
    public  GameObject mainCamera;
    /// <summary>
    /// All motionsStick components on this GameObject, gathered in callStart and switched on or off
    /// together by enableMotionsStick.
    /// </summary>
    private motionsStick[] mStick;

    /// <summary>
    /// Buffer that WheelCtrl.GetInputValue fills each frame in getThrustmasterInput.
    /// </summary>
    public  WheelCtrl.InputValue _input = new WheelCtrl.InputValue();

    private static RelayGUIInput _instance;
    /// <summary>
    /// Found lazily with FindObjectOfType on first access; Start then assigns this component
    /// directly, so the most recently started instance is the one returned.
    /// </summary>
    public static RelayGUIInput instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<RelayGUIInput>();
            }
            return _instance;
        }
    }

    public GameObject pauseMenu = null;
    private bool isDroneEnabled = false;
    private HoverCem hoverCem = null;

    /// <summary>
    /// True in the SoccerDrift level, where the keyboard flag key is ignored.
    /// </summary>
    private bool soccerScene = false;

    public WheelCtrl wheelCtrl;
    public RelayMoga rMoga;
	
	/// <summary>
	/// Setting a car caches its CarControl and CarSettings and then runs callStart, which takes the
	/// car from CarMain's selection, recaptures the GUI positions and reapplies the control
	/// settings; the value must not be null.
	/// </summary>
	public GameObject CarObject
	{
		get
		{
			return currentCarObject;
		}
		set
		{
			currentCarObject = value;
	        currentCarControl = currentCarObject.GetComponent<CarControl>();
	        currentCarSettings = currentCarObject.GetComponent<CarSettings>();
			callStart();
		}
	}

    /// <summary>
    /// Works as an on/off switch: an existing Director is destroyed at once, otherwise GuiManager
    /// loads the Director GUI and the new instance is opened if it appeared. The pause menu is
    /// looked up by name only while the field is still empty.
    /// </summary>
    public void ToggleDirectorMode()
    {
        if (pauseMenu == null)
        {
            pauseMenu = GameObject.Find("Anchor - Pause Menu");
        }

        if (Director.instance != null)
        {
            DestroyImmediate(Director.instance.gameObject);
        }
        else
        {
            GuiManager.SetGui("Director", string.Empty);
            if (Director.instance != null)
            {
                Director.instance.Open();
            }
        }
    }
    
    /// <summary>
    /// Switches between the car camera and the HoverCem drone and does nothing if the scene has no
    /// HoverCem; processDrone calls it again to switch back when the battery reaches zero.
    /// </summary>
    public void ToggleDroneMode()
    {
        if (hoverCem == null)
        {
            hoverCem = FindObjectOfType<HoverCem>();
        }

        if (hoverCem)
        {
            isDroneEnabled = !isDroneEnabled;

            if (isDroneEnabled)
            {
                // The drone button label shows the battery left, rounded through mathUtiles.ToInt.
                UILabelDynamic label = utiles.findChildByName<UILabelDynamic>(droneButton, "Label", false);
                if (label)
                {
                    label.TextKey = mathUtiles.ToInt(readyTimeDrone).ToString();
                }

                if (mainCamera)
                {
                    mainCamera.SetActive(false);
                }

                // The drone follows the car and starts from the camera rig's parent; mainCamera is
                // read here after being deactivated, so it must be assigned for this branch to
                // run.
                hoverCem.targetCar = CarObject.transform;
                hoverCem.startPosition = mainCamera.transform.parent;
                hoverCem.EnableDrone();

                // Every LookAtTheTargetVisible in the scene is pointed at the drone so markers
                // face the active viewpoint; the other branch points them back at the main camera.
                LookAtTheTargetVisible[] lookAtTheTargetVisibleCircs = (LookAtTheTargetVisible[]) LookAtTheTargetVisible.FindObjectsOfType(typeof(LookAtTheTargetVisible));
                foreach (LookAtTheTargetVisible circ in lookAtTheTargetVisibleCircs)
                {
                    circ.target = hoverCem.transform;
                }

                // Hiding the icon children shows the button as in use until the drone is turned
                // off.
                utiles.enableChildrenByName(droneButton.transform, false, "icon");
            }
            else
            {
                hoverCem.DisableDrone();

                if (mainCamera)
                {
                    mainCamera.SetActive(true);
                }

                LookAtTheTargetVisible[] lookAtTheTargetVisibleCircs = (LookAtTheTargetVisible[]) LookAtTheTargetVisible.FindObjectsOfType(typeof(LookAtTheTargetVisible));
                foreach (LookAtTheTargetVisible circ in lookAtTheTargetVisibleCircs)
                {
                    circ.target = mainCamera.transform;
                }

                // Leaving drone mode stamps the heal time and saves the battery and that time, the
                // time as an OLE Automation date string, so processDrone's healing counts from
                // this moment.
                lastDroneHealTime = System.DateTime.UtcNow;
                PlayerPrefsWrapper.SetFloat("DroneBatteryLeft", readyTimeDrone);
                PlayerPrefsWrapper.SetString("DroneLastHealTime", lastDroneHealTime.ToOADate().ToString());

                utiles.enableChildrenByName(droneButton.transform, true, "icon");
            }
        }
    }

    /// <summary>
    /// Binds to the car that CarMain has selected, which needs a CarMain on this GameObject, and
    /// records the GUI control positions, so every button, slider, stick and steering reference
    /// must be assigned. It ends in UpdateControlSettings, so stored control preferences are
    /// applied again each time a car is bound.
    /// </summary>
    public void callStart () {

        lastOnGroundTime = Time.time;

        carMain = (CarMain)(GetComponent("CarMain"));
        currentCarControl = carMain.getSelectedCar();
        currentCarObject = currentCarControl.gameObject;
	    currentCarSettings = currentCarObject.GetComponent<CarSettings>();
		
		// get attached 
		mStick = this.gameObject.GetComponents<motionsStick>();
			
		CACHEaccelerateButton = accelerateButton.transform.localPosition;
		CACHEreverseButton = reverseButton.transform.localPosition;
		CACHEleftButton = leftButton.transform.localPosition;
		CACHErightButton = rightButton.transform.localPosition;
		CACHEhandbrakeButton = handbrakeButton.transform.localPosition;
        CACHEhandbrakeButtonScale = handbrakeButton.transform.localScale;
		CACHEboostButton = boostButton.transform.localPosition;
		CACHEaccelerateSlider = accelerateSlider.transform.localPosition;
		CACHEnguiStick = nguiStick.transform.localPosition;
        CACHEnguiSteering = nguiSteering.transform.localPosition;
        CACHEsteeringSlider = steeringSlider.transform.localPosition;
			
		// A RelayMoga assigned in the Inspector is kept; otherwise one on this GameObject is used
		// if present.
		if(rMoga == null) {
			rMoga = this.GetComponent<RelayMoga>();	
		}
	    
	    UpdateControlSettings();
    }

    /// <summary>
    /// Reloads control preferences from PlayerPrefsWrapper. Booleans are stored as strings and
    /// anything other than "true" counts as false; sensitivities default to 1.0 for the
    /// accelerometer and 0.5 for steering and joypad.
    /// </summary>
    public void UpdateControlSettings()
    {
        Debug.Log("update controls....");

        string controlFlipString = PlayerPrefsWrapper.GetString("ControlFlip", "false");
        if (controlFlipString == "true")
        {
            controlFlip = true;
        }
        else
        {
            controlFlip = false;
        }

        string autoAccelerateString = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");
        if (autoAccelerateString == "true")
        {
            autoAccelerate = true;
        }
        else
        {
            autoAccelerate = false;
        }
        // Starts the working auto-accelerate copy in step with the preference.
        m_autoAccelerate = autoAccelerate;

        accelerometerSensitivity = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 1.0f);
        steeringSensitivity = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
        joypadSensitivity = PlayerPrefsWrapper.GetFloat("JoypadSensitivity", 0.5f);
        // Keyboard smoothing on both axes reuses the steering sensitivity.
        keyboardVerticalSensitivity = keyboardHorizontalSensitivity = steeringSensitivity;
        string ctString = GetControllerType();
        SetControlType(ctString);
    }

    /// <summary>
    /// Returns the stored control type name; with none stored, MetroPlayerARM and IPhonePlayer
    /// default to "Steering" and every other platform to "Keyboard". The default is not written
    /// back here; SetControlType saves whatever it receives.
    /// </summary>
    public static string GetControllerType()
    {
        string ctString = PlayerPrefsWrapper.GetString("ControlType", string.Empty);
        if (ctString == string.Empty)
        {
            if (Application.platform == RuntimePlatform.MetroPlayerARM || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ctString = "Steering";
            }
            else
            {
                ctString = "Keyboard";
            }
        }

        return ctString;
    }

    public void flipControls (bool flag) 
	{
		Debug.Log("Fix flipControls");
        UIAnchor anchor;
    }

    /// <summary>
    /// Hides the PC variants of the consumable buttons and the race timer; Start shows the timer
    /// again only in free rooms.
    /// </summary>
    void Awake()
    {
        effectsButtonPC.gameObject.SetActive(false);
        smokeButtonPC.gameObject.SetActive(false);
        slowmoButtonPC.gameObject.SetActive(false);
        nosButtonPC.gameObject.SetActive(false);

        raceTimerButton.SetActive(false);
    }

    /// <summary>
    /// Registers this component as the singleton and as GameData.Current.rInput, cleared again in
    /// OnDestroy, finds the camera by name, and sets each consumable button from the stored counts.
    /// </summary>
    void Start () {

		_instance = this;
	
		soccerScene = Application.loadedLevelName == "SoccerDrift";

        mainCamera = GameObject.Find("MainCamera");
        if(mainCamera == null)
        {
            Debug.Log("MainCamera not found.");
        }

        // NoS
        int usedNosCount = PlayerPrefsWrapper.GetInt("ConsumedNos");
        // Stock for this level is the bought count minus what earlier levels consumed; for example
        // 10 bought and 7 consumed leaves 3, while zero or less disables the button and labels it
        // "0".
        availableNos = PlayerPrefsWrapper.GetInt("NOS") - usedNosCount;
        if (availableNos <= 0)
        {
            nosButton.MakeDisabled();
            nosButton.SetLabel("0");
        }
        else
        {
            nosButton.MakeEnabled();
            nosButton.SetLabel(availableNos.ToString());
        }

        // Smoke
        int usedSmokeCount = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
        availableSmoke = PlayerPrefsWrapper.GetInt("SMOKE") - usedSmokeCount;
        if (availableSmoke <= 0)
        {
            smokeButton.MakeDisabled();
            smokeButton.SetLabel("0");
        }
        else
        {
            smokeButton.MakeEnabled();
            smokeButton.SetLabel(availableSmoke.ToString());
        }

        // Effect
        int usedEffect = PlayerPrefsWrapper.GetInt("ConsumedEffect");
        availableEffect = PlayerPrefsWrapper.GetInt("EFFECT") - usedEffect;
        if (availableEffect <= 0)
        {
            effectsButton.MakeDisabled();
            effectsButton.SetLabel("0");

            // With no effects left, effectChildEnabled starts false so processEffect does not
            // enable the button.
            effectChildEnabled = false;
        }
        else
        {
            effectsButton.MakeEnabled();
            effectsButton.SetLabel(availableEffect.ToString());
        }

        // Smoke and effect buttons are hidden whenever a FootballGameController exists.
        if (FootballGameController.Instance != null)
        {
            smokeButton.gameObject.SetActive(false);
            effectsButton.gameObject.SetActive(false);
        }

        #region Init smoke color
        // Keeps the alpha of the first existing smoke colour, 1 if there is none, and applies it
        // to the freshly loaded colours.
        float oldTransparency = 1;
        if (ppGuiSmoke.colors != null && ppGuiSmoke.colors.Length > 0)
        {
            oldTransparency = ppGuiSmoke.colors[0].a;
        }

        ppGuiSmoke.colors = CarSmoke.LoadColors();
        // Walks the outer pairs inward, setting alpha on both and swapping them, which reverses
        // the loaded order; for 5 colours it swaps 0 with 4 and 1 with 3, and the middle colour
        // keeps its loaded alpha.
        for (int i = 0; i < ppGuiSmoke.colors.Length / 2; i++)
        {
            ppGuiSmoke.colors[i].a = oldTransparency;

            var inv_i = ppGuiSmoke.colors.Length - i - 1;

            ppGuiSmoke.colors[inv_i].a = oldTransparency;

            var tempColor = ppGuiSmoke.colors[i];
            ppGuiSmoke.colors[i] = ppGuiSmoke.colors[inv_i];
            ppGuiSmoke.colors[inv_i] = tempColor;
        }
        #endregion

        // Drone battery
        UILabelDynamic droneLabel = utiles.findChildByName<UILabelDynamic>(droneButton, "Label", false);

        // Battery defaults to full when nothing is saved and is clamped into 0..droneMax before
        // the label is set.
        float initialDroneBattery = PlayerPrefsWrapper.GetFloat("DroneBatteryLeft", droneMax);
        string lastDroneHealTimeString = PlayerPrefsWrapper.GetString("DroneLastHealTime");

        readyTimeDrone = initialDroneBattery; // Start with param in settings

        if (readyTimeDrone > droneMax)
        {
            readyTimeDrone = droneMax;
        }

        if (readyTimeDrone < 0)
        {
            readyTimeDrone = 0;
        }

        // An empty battery hides the button icon and shows 0.
        if (readyTimeDrone <= 0)
        {
            utiles.enableChildrenByName(droneButton.transform, false, "icon");

            if (droneLabel)
            {
                droneLabel.TextKey = 0.ToString();
            }
        }
        else
        {
            if (droneLabel)
            {
                droneLabel.TextKey = mathUtiles.ToInt(readyTimeDrone).ToString();
            }
        }

        GameData.Current.rInput = this;

        // The race timer button is shown only inside a Photon room whose RoomType custom property
        // is "Free".
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("RoomType"))
        {
            string currentRoomType = (string)PhotonNetwork.room.customProperties["RoomType"];
    
            bool showTimerButton = currentRoomType == "Free" ? true : false;
            
            if (showTimerButton)
            {
                raceTimerButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Looks up the WheelCtrl singleton and, if a wheel is connected, sets currentControl to
    /// Thrustmaster directly, without going through switchControl.
    /// </summary>
    void InitWheel()
    {
        #region Connect logitech force feedback or steering wheel

        wheelCtrl = WheelCtrl.instance();

        if (wheelCtrl != null)
        {
            if (wheelCtrl.IsConnected())
            {
                currentControl = ControlType.Thrustmaster;
            }
        }

        #endregion
    }

    /// <summary>
    /// Rolls the camera about z by 45 times the Euler angle built from filteredVector.y; for y =
    /// 0.5 that is 22.5 degrees.
    /// </summary>
    private void rotateCamera () {
        Vector3 rotateVector = new Vector3 (0.0f, 0.0f, filteredVector.y);
        mainCamera.transform.localEulerAngles = Quaternion.Euler(rotateVector).eulerAngles * 45;
    }

    /// <summary>
    /// Clears any camera roll; switchControl calls it before every scheme change.
    /// </summary>
    private void resetCamera () {
        mainCamera.transform.localEulerAngles = Vector3.zero;
    }
    /// <summary>
    /// Saves the requested name before applying it, so a connected RelayMoga that forces Moga
    /// leaves the stored preference untouched. Names match exactly and case-sensitively; anything
    /// unmatched, "Thrustmaster" included, falls back to Keyboard.
    /// </summary>
    public void SetControlType (string ctString)
	{
        PlayerPrefsWrapper.SetString("ControlType", ctString);

		if (rMoga != null && rMoga.connected && rMoga.mogaFound) {
			ctString = "Moga";
		}
		
		if (ctString == "Keyboard") {
			currentControl = ControlType.Keyboard;
		} else if (ctString == "Accelerometer") {
			currentControl = ControlType.Accelerometer;
		} else if (ctString == "Joypad") {
			currentControl = ControlType.Joypad;
		} else if (ctString == "Joystick") {
			currentControl = ControlType.Joystick;
		} else if (ctString == "MotionsStick") {
			currentControl = ControlType.MotionsStick;
		} else if (ctString == "Steering") {
			currentControl = ControlType.Steering;
		} else if (ctString == "Moga") {
			currentControl = ControlType.Moga;
		} else {
			currentControl = ControlType.Keyboard;
		}

		switchControl(currentControl);
    }

    private bool _isGameOver = false;
    /// <summary>
    /// Setting it true also ends any NOS boost; while true, Update stops ticking the consumables
    /// but still reads input if controls are enabled.
    /// </summary>
    public bool isGameOver
    {
        get
        {
            return _isGameOver;
        }
        set
        {
            _isGameOver = value;
            if (_isGameOver)
            {
                NosOff();
            }
        }
    }

    public ProgressButton slowmoButtonPC;
    public progressBarGUI ppGuiPC;
    public ProgressButton slowmoButton;
    public progressBarGUI ppGui;
    /// <summary>
    /// Slow-motion charge in seconds of real time, drained while slow motion runs and refilled up
    /// to carMain.regenerationTime otherwise.
    /// </summary>
    private float readyTime = 5f;
    private float lastTime = 0f;
    private float elapsedTime = 0f;
    /// <summary>
    /// Measures time with Time.realtimeSinceStartup, which Time.timeScale does not scale, so
    /// slowing the game does not slow the drain. When the charge runs out, ToggleSlowMo is called
    /// to switch it. The bar shows charge over regenerationTime, so 2.5 of 5 shows 50.
    /// </summary>
    private void processSlowMo() {
        if (carMain.isSlowMo) {
            float newTime = Time.realtimeSinceStartup;
            elapsedTime += newTime - lastTime;
            if (elapsedTime > 0) {
                if (readyTime > 0) {
                    readyTime -= elapsedTime;

                    slowmoButton.InUse();
                }
                else {
                    readyTime = 0;
                    ToggleSlowMo();
                }
                // Clearing after each use means elapsedTime only carries the real time between two
                // calls; ToggleSlowMo clears it as well.
                elapsedTime = 0.0f;
            }
            lastTime = newTime;
        } else {
            float newTime = Time.realtimeSinceStartup;
            elapsedTime += newTime - lastTime;
            if (elapsedTime > 0) {
                // Refill can pass regenerationTime by one step before the else branch clamps it
                // back.
                if (readyTime < carMain.regenerationTime) {
                    readyTime += elapsedTime;

                    slowmoButton.NotInUse();
                }
                else {
                    readyTime = carMain.regenerationTime;
                    slowmoButton.MakeEnabled();
                }
                elapsedTime = 0f;
            }
            lastTime = newTime;
        }

        var percent = readyTime/carMain.regenerationTime*100;
        ppGui.progress = Mathf.RoundToInt(percent);
    }

    public GameObject droneButton;
    public progressBarGUI ppGuiDrone;
    /// <summary>
    /// Drone battery out of droneMax (100): it drains at droneDepleteSpeed per second of game time
    /// while flying and heals by 1 per three real seconds while grounded.
    /// </summary>
    private float readyTimeDrone = 100f;
    private float droneMax = 100f;
    public float droneFillSpeed = 1f;
    public float droneDepleteSpeed = 1f;
    /// <summary>
    /// Wall-clock time of the last heal; until something sets it, it holds DateTime's default
    /// value, so the first grounded check heals at once.
    /// </summary>
    private System.DateTime lastDroneHealTime;
    private void processDrone()
    {
        if (isDroneEnabled)
        {
            if (readyTimeDrone > 0)
            {
                readyTimeDrone -= Time.deltaTime * droneDepleteSpeed;
            }
            else
            {
                readyTimeDrone = 0;
                ToggleDroneMode();
            }
        }
        else
        {
            if (readyTimeDrone < droneMax)
            {
                // Healing uses UtcNow, not frame time, so time scale does not change it, and each
                // step is saved to prefs; a battery at 97 reaches 100 in about nine seconds and is
                // then clamped.
                System.TimeSpan diff = System.DateTime.UtcNow.Subtract(lastDroneHealTime);
                if (diff.TotalSeconds >= 3)
                {
                    readyTimeDrone += 1;
                    lastDroneHealTime = System.DateTime.UtcNow;

                    PlayerPrefsWrapper.SetFloat("DroneBatteryLeft", readyTimeDrone);
                    PlayerPrefsWrapper.SetString("DroneLastHealTime", lastDroneHealTime.ToOADate().ToString());
                }
            }
            else
            {
                readyTimeDrone = droneMax;
            }
        }

        // With droneMax at 100 the bar percent equals the battery value.
        var percent = readyTimeDrone/droneMax*100;
        ppGuiDrone.progress = Mathf.RoundToInt(percent);
    }

    public ProgressButton nosButtonPC;
    public progressBarGUI ppGuiNosPC;
    public ProgressButton nosButton;
    public progressBarGUI ppGuiNos;
    /// <summary>
    /// readyTimeNos is the NOS tank, starting full at 5; it drains at nosDepleteSpeed and refills
    /// at nosFillSpeed per second of game time, up to nosTankMax.
    /// </summary>
    private float readyTimeNos = 5f;
    public float nosTankMax = 5f;
    public float nosDepleteSpeed = 1f;
    public float nosFillSpeed = 1f;
    private float lastTimeNos = 0f;
    private float elapsedTimeNos = 0f;
    /// <summary>
    /// Negative Inspector values are clamped to zero first. While boosting the tank drains and
    /// NosOff ends the boost at empty; otherwise it refills only while stock remains, and the
    /// button is re-enabled only with a full tank, matching NosOn's check. With the defaults a full
    /// tank burns for 5 seconds and refills in 5, and half full shows 50.
    /// </summary>
    private void processNos() {
        if (nosTankMax < 0) nosTankMax = 0;
        if (nosDepleteSpeed < 0) nosDepleteSpeed = 0;
        if (nosFillSpeed < 0) nosFillSpeed = 0;

        if (someBoostBool) {
            if (readyTimeNos > 0) {
                readyTimeNos -= Time.deltaTime * nosDepleteSpeed;

                nosButton.InUse();
            }
            else {
                readyTimeNos = 0;
                NosOff();
            }
        }
        else {
            // Stock left is availableNos minus consumedNos; at zero the button stays disabled and
            // the tank stops refilling.
            int aval = availableNos - consumedNos;
            if (aval > 0) {
                if (readyTimeNos < nosTankMax) {
                    nosButton.NotInUse();
                    readyTimeNos += Time.deltaTime * nosFillSpeed;
                }
                else {
                    readyTimeNos = nosTankMax;
                    nosButton.MakeEnabled();
                }
            }
            else {
                nosButton.MakeDisabled();
            }
        }

        var percent = readyTimeNos/nosTankMax*100;
        ppGuiNos.progress = Mathf.RoundToInt(percent);
    }

    public ProgressButton smokeButtonPC;
    public progressBarGUI ppGuiSmokePC;
    public ProgressButton smokeButton;
    public progressBarGUI ppGuiSmoke;
    private float readyTimeSmoke = 5f;
    public float smokeTankMax = 5f;
    public float smokeDepleteSpeed = 1f;
    public float smokeFillSpeed = 1f;
    private float lastTimeSmoke = 0f;
    private float elapsedTimeSmoke = 0f;
    /// <summary>
    /// Latch set only by disableSmokeButton; once set, processSmoke no longer enables the button
    /// and keeps its bar at zero.
    /// </summary>
    private bool smokeButtonDisabled = false;
    /// <summary>
    /// True while smoke is active; SmokeOn sets it, and SmokeOff clears it, including when the tank
    /// empties.
    /// </summary>
    private bool someBoostBoolSmoke = false;
    private void disableSmokeButton()
    {
        smokeButtonDisabled = true;
        smokeButton.MakeDisabled();
    }
    /// <summary>
    /// Same tank cycle as processNos: the tank empties into SmokeOff, and the button honours the
    /// disable latch.
    /// </summary>
    private void processSmoke()
    {
        if (smokeTankMax < 0) smokeTankMax = 0;
        if (smokeDepleteSpeed < 0) smokeDepleteSpeed = 0;
        if (smokeFillSpeed < 0) smokeFillSpeed = 0;

        if (someBoostBoolSmoke)
        {
            if (readyTimeSmoke > 0)
            {
                readyTimeSmoke -= Time.deltaTime * smokeDepleteSpeed;

                smokeButton.InUse();
            }
            else
            {
                readyTimeSmoke = 0;
                SmokeOff();
            }
        }
        else
        {
            int aval = availableSmoke - consumedSmoke;
            if (aval > 0)
            {
                if (readyTimeSmoke < smokeTankMax)
                {
                    smokeButton.NotInUse();
                    readyTimeSmoke += Time.deltaTime * smokeFillSpeed;
                }
                else
                {
                    readyTimeSmoke = smokeTankMax;
                    if (!smokeButtonDisabled)
                    {
                        smokeButton.MakeEnabled();
                    }
                }
            }
            else
            {
                smokeButton.MakeDisabled();
            }
        }

        if (!smokeButtonDisabled)
        {
            var percent = readyTimeSmoke / smokeTankMax * 100;
            ppGuiSmoke.progress = Mathf.RoundToInt(percent);
        }
        else
        {
            ppGuiSmoke.progress = 0;
        }
    }


    public ProgressButton effectsButtonPC;
    public progressBarGUI ppGuiEffectPC;
    public ProgressButton effectsButton;
    public progressBarGUI ppGuiEffect;
    private float readyTimeEffect = 5f;
    public float effectTankMax = 5f;
    public float effectDepleteSpeed = 1f;
    public float effectFillSpeed = 1f;
    private float lastTimeEffect = 0f;
    private float elapsedTimeEffect = 0f;
    private bool effectButtonDisabled = false;
    private bool someBoostBoolEffect = false;
    /// <summary>
    /// Name of the active effect; while it is non-empty EffectOn refuses to start another, and
    /// EffectOff clears it.
    /// </summary>
    public string effectToUse = string.Empty;
    /// <summary>
    /// Called when the last effect is used: latches the button off, zeroes its bar and clears
    /// effectChildEnabled.
    /// </summary>
    private void disableEffectButton()
    {
        effectButtonDisabled = true;
        effectChildEnabled = false;
        effectsButton.MakeDisabled();
        ppGuiEffect.progress = 0;
    }
    /// <summary>
    /// Same tank cycle as processNos, but an empty tank only clamps at zero; the effect stays
    /// active until EffectOff clears someBoostBoolEffect. effectChildEnabled makes MakeEnabled run
    /// once per refill rather than every frame the tank is full, and EffectOn clears it for the
    /// next refill.
    /// </summary>
    private void processEffect()
    {
        if (effectTankMax < 0) effectTankMax = 0;
        if (effectDepleteSpeed < 0) effectDepleteSpeed = 0;
        if (effectFillSpeed < 0) effectFillSpeed = 0;

        if (someBoostBoolEffect)
        {
            if (readyTimeEffect > 0)
            {
                readyTimeEffect -= Time.deltaTime * effectDepleteSpeed;

                effectsButton.InUse();
            }
            else
            {
                readyTimeEffect = 0;
            }
        }
        else
        {
            int aval = availableEffect - consumedEffect;
            if (aval > 0)
            {
                if (readyTimeEffect < effectTankMax)
                {
                    effectsButton.NotInUse();
                    readyTimeEffect += Time.deltaTime * effectFillSpeed;
                }
                else
                {
                    readyTimeEffect = effectTankMax;
                    if (!effectButtonDisabled && !effectChildEnabled)
                    {
                        effectsButton.MakeEnabled();
                        effectChildEnabled = true;
                    }
                }
            }
            else
            {
                effectsButton.MakeDisabled();
            }
        }

        if (!effectButtonDisabled)
        {
            var percent = readyTimeEffect / effectTankMax * 100;
            ppGuiEffect.progress = Mathf.RoundToInt(percent);
        }
        else
        {
            ppGuiEffect.progress = 0;
        }
    }

    /// <summary>
    /// Each frame the Menu key presses the pause button, consumables tick unless the game is over,
    /// and slow motion is processed only while carMain.slowTime is positive. Input is then read
    /// only with controls enabled and the Director hidden or playing; when the Director blocks
    /// reading, the previous values are still sent to the car.
    /// </summary>
    void Update () {

        if (Input.GetKeyDown(KeyCode.Menu))
        {
            // Sends OnPress(true) then OnClick to the pause button found by name, as a tap would;
            // that object must exist when Menu is pressed.
            GameObject.Find("Pause Button").SendMessage("OnPress", true);
            GameObject.Find("Pause Button").SendMessage("OnClick");
        }

        if (!isGameOver)
        {
            processNos();
            processSmoke();
            processDrone();
            processEffect();

            if (carMain != null)
            {
                if (carMain.slowTime > 0)
                    processSlowMo();
            }
        }


		if (!enableControls) {
			return;
		}

        if (!Director.IsVisible || Director.instance.shouldPlay)
        {
            switch (currentControl)
            {
                case ControlType.Keyboard:
                    getKeyboardInput();
                    break;
                case ControlType.Joystick:
                    getJoystickInput();
                    break;
                case ControlType.Joypad:
                    getJoypadInput();
                    break;
                case ControlType.Accelerometer:
                    getAccelerometerInput();
                    break;
                case ControlType.MotionsStick:
                    getMotionsStickInput();
                    break;
                case ControlType.Steering:
                    getSteeringInput();
                    break;
                case ControlType.Moga:
                    getMogaInput();
                    break;
                case ControlType.Thrustmaster:
                    getThrustmasterInput();
                    break;
                default:
                    Debug.Log("RelayInput::Update() -> Unidentified control type.");
                    break;
            }
        }

        // doAccelerate(m_autoAccelerate) sets forwardValue to 1 or 0 and moves the slider, so with
        // auto-accelerate on, any forward value the reader set this frame is replaced, and holding
        // brake, reverse or handbrake cuts throttle to 0.
        if (autoAccelerate)
        {
            doAccelerate(m_autoAccelerate);
        }

        updateCarControl();
    }

    /// <summary>
    /// Parameterless wrappers for GUI callbacks; unlike SetControlType they do not save the choice.
    /// </summary>
    public void switchToKeyboard () {
        switchControl(ControlType.Keyboard);
    }

    public void switchToJoystick () {
        switchControl(ControlType.Joystick);
    }

    public void switchToJoypad () {
        switchControl(ControlType.Joypad);
    }

    public void switchToAccelerometer () {
        switchControl(ControlType.Accelerometer);
    }

    public void switchToSteering () {
        switchControl(ControlType.Steering);
    }

    public void switchToMotionsStick () {
        switchControl(ControlType.MotionsStick);
    }

    public void switchToMoga () {
        switchControl(ControlType.Moga);
    }
    
    /// <summary>
    /// Resets camera roll, hides every control and zeroes input through enableAllButtons(false),
    /// then shows only the new scheme's widgets. The blanket disable must come first, since each
    /// enable method only switches its own subset.
    /// </summary>
    public void switchControl (ControlType ct) {
        resetCamera();
        currentControl = ct;
        enableAllButtons(false);
        enableKeyboard(false);
        enableJoypad(false);
        enableJoystick(false);
        enableAccelerometer(false);
        enableMotionsStick(false);
        enableSteering(false);
        
        switch (currentControl)
        {
            case ControlType.Keyboard:
                enableKeyboard(true);
                break;
            case ControlType.Thrustmaster:
                enableThrustmaster(true);
                break;
            case ControlType.Joystick:
                enableJoystick(true);
                break;
            case ControlType.Accelerometer:
                enableAccelerometer(true);
                break;
            case ControlType.Joypad:
                enableJoypad(true);
                break;
            case ControlType.MotionsStick:
                enableMotionsStick(true);
                break;
            case ControlType.Steering:
                enableSteering(true);
                break;
            case ControlType.Moga:
                enableMoga(true);
                break;
            default:
                Debug.Log("RelayInput::switchControl() -> Unidentified control type.");
                break;
        }
    }

    private void enableThrustmaster(bool flag)
    {
    }

    private void enableKeyboard(bool flag) {
        
    }
    
    /// <summary>
    /// Shows the reverse and handbrake buttons and the stick; the tilt handbrake is always hidden
    /// here.
    /// </summary>
    private void enableJoystick (bool flag) {
        reverseButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(flag);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);

        if (nguiStick == null) return;
        nguiStick.gameObject.SetActiveRecursively(flag);
    }
    
    /// <summary>
    /// With auto-accelerate on, the accelerate button stays hidden because Update already drives
    /// the throttle.
    /// </summary>
    private void enableJoypad (bool flag) {
        if (!autoAccelerate)
        {
            accelerateButton.gameObject.SetActiveRecursively(flag);
        }
        reverseButton.gameObject.SetActiveRecursively(flag);
        leftButton.gameObject.SetActiveRecursively(flag);
        rightButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(flag);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
    }
    
    private void enableSteering(bool flag) {
        if (!autoAccelerate)
        {
            accelerateButton.gameObject.SetActiveRecursively(flag);
        }
        reverseButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(flag);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);

        if (nguiSteering == null) return;
        nguiSteering.gameObject.SetActiveRecursively(flag);
    }
    
    /// <summary>
    /// Swaps the regular handbrake for the tilt handbrake: enabling shows the tilt one and hides
    /// the other, and disabling does the opposite.
    /// </summary>
    private void enableAccelerometer (bool flag) {
        if (!autoAccelerate)
        {
            accelerateButton.gameObject.SetActiveRecursively(flag);
        }
        reverseButton.gameObject.SetActiveRecursively(flag);

        tilthandbrakeButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(!flag);
    }
    
    /// <summary>
    /// Does nothing before callStart has gathered mStick.
    /// </summary>
    private void enableMotionsStick (bool flag) {
        if (mStick == null) return;
        foreach (motionsStick ms in mStick)
        {
            ms.enabled = flag;
        }
    }
    
    private void enableMoga (bool flag) {
    }

    /// <summary>
    /// Sets every on-screen control's active state at once, except the tilt handbrake, which is
    /// always hidden; disabling also clears the input fields so no steering or throttle carries
    /// over a scheme change. All these references must be assigned.
    /// </summary>
    public void enableAllButtons (bool flag) {
        accelerateButton.gameObject.SetActiveRecursively(flag);
        reverseButton.gameObject.SetActiveRecursively(flag);
        leftButton.gameObject.SetActiveRecursively(flag);
        rightButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(flag);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
        boostButton.gameObject.SetActiveRecursively(flag);
        accelerateSlider.gameObject.SetActiveRecursively(flag);
        steeringSlider.gameObject.SetActiveRecursively(flag);
        nguiStick.gameObject.SetActiveRecursively(flag);
        nguiSteering.gameObject.SetActiveRecursively(flag);
        enableMotionsStick(flag);
        
        if (!flag)
        {
            ResetInputVariables();
        }
    }
    
    /// <summary>
    /// Zeroes the analog values and GUI hold flags; someBoostBool and the auto-accelerate state are
    /// left as they are.
    /// </summary>
    private void ResetInputVariables () {
        steerValue = 0.0f;
        forwardValue = 0.0f;
        reverseValue = 0.0f;
        handbrakeValue = 0.0f;
        brakeValue = 0.0f;

        someLeftBool = false;
        someRightBool = false;
        someForwardBool = false;
        someReverseBool = false;
        someHandbrakeBool = false;
    }

    /// <summary>
    /// Rate at which held keyboard throttle ramps from 0 to 1: at 1.0 it takes one second, at 2.0
    /// half a second.
    /// </summary>
    public float throttleSpeed = 1.0f;
    private static float GEARSPEEDMIN = 0.2f;

    private bool playConstantForce = false;
    public float steeringSpeedFactor = 10.0f;
    public float forceValue = 0.0f;

    /// <summary>
    /// Sets a random force coordinate in -100..100 on a connected wheel and arms playConstantForce,
    /// which makes getThrustmasterInput play a new random constant force each frame until
    /// FFB_StopRumble disarms it.
    /// </summary>
    public void FFB_StartRumble()
    {
        if (wheelCtrl == null) return;

        if (wheelCtrl.IsConnected())
        {
            wheelCtrl.dinput.SetForceCoordinate(UnityEngine.Random.Range(-100f, 100f));
        }

        playConstantForce = true;
    }

    /// <summary>
    /// Disarms the per-frame force before stopping it on the device.
    /// </summary>
    public void FFB_StopRumble()
    {
        if (wheelCtrl == null) return;
      
        playConstantForce = false;

        if (wheelCtrl.IsConnected())
        {
            wheelCtrl.dinput.StopConstantForce();
        }
    }

    /// <summary>
    /// Keyboard throttle ramp in 0..1, shared by the forward and reverse keys and reset only when
    /// neither is held.
    /// </summary>
    public float throttleTime = 0.0f;
    private float lastZAngle = 0.0f;

	/// <summary>
	/// Reads the wheel into _input and copies brake and steering straight through. Reverse comes
	/// from the left paddle as 0 or 1 and is dropped whenever the pedal is pressed; the right
	/// paddle is the handbrake. Button fields go through processAction, so each press fires its
	/// method once.
	/// </summary>
	private void getThrustmasterInput()
	{
        if (wheelCtrl == null) return;

	    wheelCtrl.GetInputValue(ref _input);
		
        brakeValue = _input.brake;
        steerValue = _input.steering;

        float justForwardValue = 0;
        // Resolve the forward value
        forwardValue = _input.accelerator;
        // Use paddle as reverce and cap at 1.
        reverseValue = _input.paddleLeft ? 1 : 0;

        // if pedal and paddle are both pressed, use pedal as forward
        if (forwardValue > 0)
        {
            justForwardValue = forwardValue;
            reverseValue = 0;
        }

        handbrakeValue = _input.paddleRight ? 1f : 0f;

        if (forwardValue == reverseValue)
        {
            // Stop the car in neutral.
            reverseValue = forwardValue = 0;
        }

        // Auto-accelerate is suspended while any stopping input is held and restored from the
        // preference otherwise.
        if (handbrakeValue > 0 || reverseValue > 0 || brakeValue > 0)
        {
            m_autoAccelerate = false;
        }
        else
        {
            m_autoAccelerate = autoAccelerate;
        }
        
        if (currentCarControl != null)
        {
            currentCarControl.honkHorn = _input.sp;
        }
        
        // Each wheel button is edge-detected and invokes the method of that name on this
        // component.
        processAction(_input.flash, "SmokeOn");
        processAction(_input.pit, "EffectOn");
        processAction(_input.scroll, "ToggleSlowMo");
        processAction(_input.radio, "NosOn");
        processAction(_input.water, "ToggleFlag");
        processAction(_input.wiper, "ToggleLights");
        processAction(_input.r3, "changeCamera");
        processAction(_input.l3, "ToggleRecording");

	    // FFB_LFSpring from SDK doesn't work, realize our own!
	    if (playConstantForce)
	    {
	        wheelCtrl.dinput.PlayConstantForce(UnityEngine.Random.Range(-100,100));
	    }
	}

    private void ToggleRecording()
    {
        if (EveryplayManager.Instance != null)
            EveryplayManager.Instance.OnClick();
    }

    /// <summary>
    /// Sends Next to the camera rig, the main camera's parent, to step to its next view, unless
    /// RelayMoga reports isPro.
    /// </summary>
    private void changeCamera()
    {
        bool isPro = false;
        if (RelayMoga.instance != null)
        {
            isPro = RelayMoga.instance.isPro;
        }

        if (mainCamera != null && !isPro)
        {
            mainCamera.transform.parent.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
        }
    }

	/// <summary>
	/// Last seen state of each button, keyed by the method name it triggers; a key is added as
	/// false the first time it appears.
	/// </summary>
	private Dictionary<string, bool> buttonBools = new Dictionary<string, bool>();
	/// <summary>
	/// Fires func only on a released-to-pressed change: a button held for three frames invokes
	/// once, and release only updates the stored state. The name goes to MonoBehaviour.Invoke with
	/// zero delay, so it must match a method of this class.
	/// </summary>
	private void processAction(bool incomming, string func)
	{
		if(!buttonBools.ContainsKey(func))
		{
			buttonBools.Add(func, false);
		}
		
		if(buttonBools[func] != incomming)
		{
			if(!buttonBools[func])
			{
                this.Invoke(func, 0f);
			}
			
			buttonBools[func] = incomming;
		}
	}

    /// <summary>
    /// Reads keys through XInput's bindings by action name. Steering is skipped while an on-screen
    /// turn handler holds someLeftBool or someRightBool, and a nonzero RelayMoga left stick takes
    /// priority over the keys.
    /// </summary>
    private void getKeyboardInput () {
        if (!someLeftBool && !someRightBool) {
            // Keyboard smoothing is a fixed time value, unless Relay GUI is used.
            if (RelayMoga.instance != null && RelayMoga.instance.leftStickX != 0)
            {
                steerValue = Mathf.Clamp(RelayMoga.instance.leftStickX, -1.0f, 1.0f);
            }
            else
            {
                // Sensitivity sets the SmoothDamp time: 0 gives 0.1 s, 0.5 gives 0.055 s and 1
                // gives 0.01 s, so higher sensitivity reaches full lock faster; the damping
                // velocity starts at zero on every call.
                float keyboardSmoothTime = 1.0f - Mathf.Lerp(0.9f, 0.99f, keyboardHorizontalSensitivity);
                float steeringVelocity = 0.0f;

                KeyCode leftKeyCode = XInput.instance.GetKeyFor("Left");
                KeyCode rightKeyCode = XInput.instance.GetKeyFor("Right");

                if (Input.GetKey(leftKeyCode))
                {
                    steerValue = Mathf.SmoothDamp(steerValue, -1.0f, ref steeringVelocity, keyboardSmoothTime);
                }
                else if (Input.GetKey(rightKeyCode))
                {
                    steerValue = Mathf.SmoothDamp(steerValue, 1.0f, ref steeringVelocity, keyboardSmoothTime);
                }
                else
                {
                    steerValue = Mathf.SmoothDamp(steerValue, 0.0f, ref steeringVelocity, keyboardSmoothTime);
                }
            }
        }
        
        float justForwardValue = 0;
        // Resolve the forward value
        if (RelayMoga.instance != null && RelayMoga.instance.rightStickX != 0)
        {
            justForwardValue = RelayMoga.instance.rightStickX;
        }
        else
        {
            KeyCode forwardKeyCode = XInput.instance.GetKeyFor("Forward");
            KeyCode reverseKeyCode = XInput.instance.GetKeyFor("Reverse");

            // Forward wins when both keys are held. With throttleSpeed 1 at 60 fps each frame adds
            // about 0.017, giving half throttle after 0.5 s and full after 1 s; switching keys
            // keeps the ramp, and releasing both resets it.
            if (Input.GetKey(forwardKeyCode))
            {
                throttleTime += Time.deltaTime * throttleSpeed;
                throttleTime = Mathf.Clamp(throttleTime, 0.0f, 1.0f);
                justForwardValue = Mathf.Lerp(0f, 1f, throttleTime);
                forwardValue = justForwardValue;
                reverseValue = 0.0f;
            }
            else if (Input.GetKey(reverseKeyCode))
            {
                throttleTime += Time.deltaTime * throttleSpeed;
                throttleTime = Mathf.Clamp(throttleTime, 0.0f, 1.0f);
                justForwardValue = Mathf.Lerp(0f, 1f, throttleTime);
                forwardValue = 0.0f;
                reverseValue = justForwardValue;
            }
            else
            {
                justForwardValue = 0;
                throttleTime = 0.0f;
                forwardValue = 0.0f;
                reverseValue = 0.0f;
            }
        }

        // A handbrake held from the GUI is not overwritten here; otherwise the bound key or the
        // PC_L1 button sets it.
        if (!someHandbrakeBool) {
            if (Input.GetKey(XInput.instance.GetKeyFor("Handbrake")) || Input.GetButton("PC_L1"))
            {
                handbrakeValue = 1.0f;
            } else {
                handbrakeValue = 0.0f;
            }
        }

        if (Input.GetKey(XInput.instance.GetKeyFor("Brake")))
        {
            brakeValue = 1;
        }
        else
        {
            brakeValue = 0;
        }

        // Only do autoAccelerate if pedle is pressed
        if (handbrakeValue > 0 || reverseValue > 0 || brakeValue > 0)
        {
            m_autoAccelerate = false;
        }
        else
        {
            m_autoAccelerate = autoAccelerate;
        }

        // Flag, light and special actions fire on key release, once per press; the flag key is
        // ignored in the soccer scene.
        if (Input.GetKeyUp(XInput.instance.GetKeyFor("Flag")) && !soccerScene)
        {
            ToggleFlag();
        }

        if (Input.GetKeyUp(XInput.instance.GetKeyFor("Light")))
        {
            ToggleLights();
        }

        if (Input.GetKeyUp(XInput.instance.GetKeyFor("Special")))
        {
            if (SpecialActionGroup.instance != null)
            {
                SpecialActionGroup.instance.FireActiveAction();
            }
        }

        if (Input.GetKey(XInput.instance.GetKeyFor("Horn")))
        {
            if (currentCarControl != null)
            {
                currentCarControl.honkHorn = true;
            }
        }
        else
        {
            if (currentCarControl != null)
            {
                // With no horn key held, the Moga right button, if there is one, acts as the horn.
                currentCarControl.honkHorn = rMoga != null && rMoga.pressedRight;
            }
        }
    }

    public void ToggleFlag () {
        if (currentCarControl != null)
        {
            currentCarControl.flagOut = !currentCarControl.flagOut;
        }
    }

    public void ToggleLights () {
        if (currentCarControl != null)
        {
            currentCarControl.lightsOn = !currentCarControl.lightsOn;
        }
    }

    /// <summary>
    /// Flips the siren and, if a siren button is assigned, shows it as in use while the siren is
    /// on.
    /// </summary>
    public void ToggleSiren()
    {
        if (currentCarControl != null)
        {
            currentCarControl.sirenOn = !currentCarControl.sirenOn;
            if (sirenButton != null)
            {
                if (currentCarControl.sirenOn)
                {
                    sirenButton.InUse();
                }
                else
                {
                    sirenButton.NotInUse();
                }
            }
        }
    }

    /// <summary>
    /// Tilt steering is x times twice the sensitivity, clamped to -1..1: with sensitivity 1, x =
    /// 0.3 steers 0.6 and any |x| of 0.5 or more gives full lock. On-screen turn handlers take
    /// priority.
    /// </summary>
    private void getAccelerometerInput () {
        Vector3 currentVector = new Vector3 (Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);

        filteredVector = lowPassFilter(currentVector, 0.5f);

        if (!someLeftBool && !someRightBool) {
            steerValue = Mathf.Clamp(filteredVector.x * (accelerometerSensitivity * 2.0f), -1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Turns accelerometer x and y into a roll angle with Atan2 for the local orientation, set to
    /// LandscapeLeft, converts radians to degrees, clamps to 30 degrees either way, and eases from
    /// the previous angle before rolling the main camera about z.
    /// </summary>
    private void DoGetDeviceRoll()
    {
        // Gets the device roll using the accelerometer data (not the gyro).
        // See http://forum.unity3d.com/threads/30000-measure-the-device-yaw-and-roll-from-accelerometer
        
        float x = Input.acceleration.x;
        float y = Input.acceleration.y;
        float deviceRoll = 0;
        float maxAngle = 30f;
        float dampTime = 1.0f;

        UnityEngine.DeviceOrientation orientation = DeviceOrientation.LandscapeLeft;

        switch (orientation) {
            case DeviceOrientation.Portrait:
                deviceRoll = -Mathf.Atan2(x, -y);
                break;
            case DeviceOrientation.LandscapeLeft:
                deviceRoll = Mathf.Atan2(-x, y);
                break;
            case DeviceOrientation.LandscapeRight:
                deviceRoll = Mathf.Atan2(x, y);
                break;
        }
        deviceRoll = Mathf.Clamp(57.29578f * deviceRoll, -maxAngle, maxAngle);
        // With t = dampTime × deltaTime, at 60 fps each call moves about 1.7% of the way to the
        // new angle; lastZAngle keeps the eased angle between calls.
        deviceRoll = Mathf.LerpAngle(lastZAngle, deviceRoll, dampTime * Time.deltaTime);
        lastZAngle = deviceRoll;
    
        Vector3 actorLocalEulerAngles = new Vector3(0, 0, deviceRoll);
        mainCamera.transform.localRotation = Quaternion.Euler(actorLocalEulerAngles);
    }

    /// <summary>
    /// Drives the on-screen stick through the do* handlers, so the GUI direction and throttle flags
    /// are set as they are for buttons.
    /// </summary>
    private void getJoystickInput () {
		if (nguiStick == null) return;
		
		filteredVector = lowPassFilter(nguiStick.position, 0.1f);
		
		// Above the threshold throttle follows stick y; below it, a backward y becomes reverse.
		// Exactly at the threshold, all input is released.
		if (filteredVector.y > accToRevFactor) {
			// With the default threshold 0.5: y = 0.8 sets forward 0.8 and any sideways x then
			// raises it to full 1; y = 0.2 leaves forward and reverse at 0; y = -0.6 reverses at
			// 0.6.
			doReverse(false);
			doAccelerate(filteredVector.y);
			if (filteredVector.x > 0) {
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			} else if (filteredVector.x < 0) {
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			} else {
				doTurn(filteredVector.x * accToTurnFactor);
			}
		} else if (filteredVector.y < accToRevFactor) {
			doAccelerate(false);
			// Max stops a y between 0 and the threshold from becoming a negative reverse value.
			doReverse(Mathf.Max(0f, -filteredVector.y));
			if (filteredVector.x > 0) {
				doTurn(filteredVector.x * revToTurnFactor);
			} else if (filteredVector.x < 0) {
				doTurn(filteredVector.x * revToTurnFactor);
			} else {
				doTurn(filteredVector.x * revToTurnFactor);
			}
		} else {
			doTurn(0);
			doAccelerate(false);
			doReverse(false);
		}
    }

    /// <summary>
    /// Steers toward -1, 1 or centre from the left and right GUI flags, with the smooth time taken
    /// from joypadSensitivity as in getKeyboardInput; throttle comes from the button handlers.
    /// </summary>
    private void getJoypadInput () {
        float joypadSmoothTime = 1.0f - Mathf.Lerp(0.9f, 0.99f, joypadSensitivity);
        float steeringVelocity = 0;
        if (someLeftBool) {  
            steerValue = Mathf.SmoothDamp(steerValue, -1.0f, ref steeringVelocity, joypadSmoothTime);
        } else if (someRightBool) {  
            steerValue = Mathf.SmoothDamp(steerValue, 1.0f, ref steeringVelocity, joypadSmoothTime);
        } else {
            steerValue = Mathf.SmoothDamp(steerValue, 0.0f, ref steeringVelocity, joypadSmoothTime);
        }
    }

    /// <summary>
    /// Eases steerValue toward the steering widget's x position, with the smooth time taken from
    /// steeringSensitivity.
    /// </summary>
    private void getSteeringInput () {
        if (nguiSteering == null) return;
        float steeringSmoothTime = 1.0f - Mathf.Lerp(0.9f, 0.99f, steeringSensitivity);
        float steeringVelocity = 0;
        steerValue = Mathf.SmoothDamp(steerValue, nguiSteering.position.x, ref steeringVelocity, steeringSmoothTime);        
    }

	/// <summary>
	/// Maps the RelayMoga pad: L1 is the handbrake, L2 full reverse, R2 full throttle, right stick
	/// x splits into reverse when negative and forward when positive, and left stick x steers
	/// directly. For example rightStickX -0.4 without L2 gives reverse 0.4 and forward 0.
	/// </summary>
	private void getMogaInput () {
		
		if (rMoga == null) {
			return;	
		}
		
		if (!rMoga.connected || !rMoga.mogaFound) {
			// Do not use the moga input in this case.
			return;	
		}
		
		if (rMoga.pressedL1) {
			handbrakeValue = 1;
		} else {
			handbrakeValue = 0;
		}
		
		if (rMoga.pressedL2) {
			reverseValue = 1;
		} else if (rMoga.rightStickX < 0) {
            reverseValue = rMoga.rightStickX*-1;
        } else {
			reverseValue = 0;
		}
		
		if (rMoga.pressedR2) {
			forwardValue = 1;
		} else if (rMoga.rightStickX > 0) {
            forwardValue = rMoga.rightStickX;
        } else {
			forwardValue = 0;
		}

        if (currentCarControl != null)
        {
            currentCarControl.honkHorn = rMoga.pressedRight;
        }

		steerValue = rMoga.leftStickX;
	}

    /// <summary>
    /// Polls named gestures through the static motionsStick.getForceActive. Steering checks Right
    /// before Left, and Up and Down are only logged; the throttle group checks Accelerate, Reverse,
    /// Boost and Handbrake in that order and clears the other three. With none active everything is
    /// released, including a doBoost(false) that sends applyBoost false to the car each such frame.
    /// </summary>
    private void getMotionsStickInput () {

        //no force by default
        Vector2 force;
        force = new Vector2();
        
        // Left/right 
        if (motionsStick.getForceActive ("Right", ref force))  
        {   
            Debug.Log("Motions Stick Right force: " + force);
            doTurnLeft(false);
            doTurnRight(true);

        } else if (motionsStick.getForceActive ("Left", ref force)) 
        {
            Debug.Log("Motions Stick Left force: " + force);
            doTurnRight(false);
            doTurnLeft(true);
            
        } else if (motionsStick.getForceActive ("Up", ref force)) 
        {
            Debug.Log("Motions Stick Up force: " + force);
            
        } else if (motionsStick.getForceActive ("Down", ref force)) 
        {
            Debug.Log("Motions Stick Down force: " + force);
            
        } else {
            doTurnLeft(false);
            doTurnRight(false);
        }
        
        // throttle boost and handbrake
        if (motionsStick.getForceActive ("Accelerate", ref force))  
        {   
            doReverse(false);
            doBoost(false);
            doHandbrake(false);
            doAccelerate(true);
        } else if (motionsStick.getForceActive ("Reverse", ref force)) 
        {   
            doAccelerate(false);
            doBoost(false);
            doHandbrake(false);
            doReverse(true);
            
        } else if (motionsStick.getForceActive ("Boost", ref force)) 
        {   
            doAccelerate(false);
            doReverse(false);
            doHandbrake(false);
            doBoost(true);

        } else if (motionsStick.getForceActive ("Handbrake", ref force)) 
        {
            doAccelerate(false);
            doReverse(false);
            doBoost(false);
            doHandbrake(true);

        } else {
            doAccelerate(false);
            doReverse(false);
            doBoost(false);
            doHandbrake(false);
        }
    }

    private Vector3 lowPassFilter (Vector3 v3, float filteringFactor) {
        Vector3 filteredVector = new Vector3 (v3.x, v3.y, v3.z);
        filteredVector.x = v3.x * filteringFactor + filteredVector.x * (1.0f - filteringFactor);
        filteredVector.y = v3.y * filteringFactor + filteredVector.y * (1.0f - filteringFactor);
        filteredVector.z = v3.z * filteringFactor + filteredVector.z * (1.0f - filteringFactor);
        return filteredVector;
    }

	/// <summary>
	/// Loads StableSensitivity (default 1.0) into the car before switching stability on or off; a
	/// car must be bound.
	/// </summary>
	public void EnableStability(bool c) {
		currentCarControl.stableValue = PlayerPrefsWrapper.GetFloat("StableSensitivity", 1.0f);
		currentCarControl.enableStability = c;
	}

	/// <summary>
	/// Turns the shared input fields into CarControl inputs; with stability on and the car off the
	/// ground, all four are zeroed so nothing acts in the air.
	/// </summary>
	private void updateCarControl() {
        if (currentCarControl == null)
        {
            return;
        }

        if (currentCarControl.enableStability && !currentCarControl.isOnGround)
        {
            currentCarControl.steerInput = 0;
            currentCarControl.motorInput = 0;
            currentCarControl.brakeInput = 0;
            currentCarControl.handbrakeInput = 0;
            return;
        }
		
		float velocityDirx = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.forward);				
		float velocityDiry = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.right);
		float angularVelocitym = currentCarControl.rigidbody.angularVelocity.magnitude;		
		float velocityDirx2 = velocityDirx * velocityDirx;
		float velocityDiry2 = velocityDiry * velocityDiry;

		float m_motorInput = 0;
		float m_brakeInput = 0;

        // Gear follows the pedals: reverse alone while in a forward gear shifts to -1, forward
        // alone while in gear 0 or below shifts to 1, and with both held the gear stays as it is.
        if (forwardValue == 0 && reverseValue > 0 && currentCarControl.gearInput > 0)
        {
			currentCarControl.gearInput = -1;
        }
        else if (forwardValue > 0 && reverseValue == 0 && currentCarControl.gearInput <= 0)
        {
			currentCarControl.gearInput = 1;
        }

        // In forward gear forward drives and reverse brakes unless the brake key gives its own
        // value; reverse gear swaps the roles. Gear 1 with forward 1 and reverse 0.5 gives motor 1
        // and brake 0.5, and gear 0 leaves both at 0.
        if (currentCarControl.gearInput > 0)
        {
            m_motorInput = forwardValue;
            if (brakeValue == 0)
            {
                m_brakeInput = reverseValue;
            }
            else
            {
                m_brakeInput = brakeValue;
            }
        }
        else if (currentCarControl.gearInput < 0)
        {
			m_motorInput = reverseValue;
            if (brakeValue == 0)
            {
                m_brakeInput = forwardValue;
            }
            else
            {
                m_brakeInput = brakeValue;
            }
        }
		
        currentCarControl.steerInput = steerValue;
        currentCarControl.motorInput = m_motorInput;
        currentCarControl.brakeInput = m_brakeInput;
        currentCarControl.handbrakeInput = handbrakeValue;
	}

	/// <summary>
	/// Analog throttle from the stick: sets the forward flag from the sign and, unlike the bool
	/// version, leaves the slider alone.
	/// </summary>
	public void doAccelerate (float aValue) {
        if (aValue > 0) {
            someForwardBool = true;
        } else {
            someForwardBool = false;
        }
        
        forwardValue = aValue;
    }

    /// <summary>
    /// Full or no throttle for buttons and auto-accelerate, also moving the accelerate slider to 1
    /// or 0.
    /// </summary>
    public void doAccelerate (bool flag) {
        someForwardBool = flag;
        if (flag) {
            forwardValue = 1.0f;
        } else {
            forwardValue = 0.0f;
        }

        accelerateSlider.sliderValue = forwardValue;
    }

    /// <summary>
    /// Any positive reverse suspends auto-accelerate and zero restores it from the preference; the
    /// accelerate slider is reset to 0 either way.
    /// </summary>
    public void doReverse (float aValue) {
        if (aValue > 0) {
            m_autoAccelerate = false;
            someReverseBool = true;
        }
        else {
            m_autoAccelerate = autoAccelerate;
            someReverseBool = false;
        }
        
        reverseValue = aValue;

        accelerateSlider.sliderValue = 0;
    }

    public void doReverse (bool flag) {

        if (flag) {
            m_autoAccelerate = false;
            someReverseBool = true;
        }
        else {
            m_autoAccelerate = autoAccelerate;
            someReverseBool = false;
        }

        if (flag)
        {
            reverseValue = 1.0f;
        }
        else
        {
            reverseValue = 0.0f;
        }
        
        accelerateSlider.sliderValue = 0;
    }

	public void doTurnLeft (bool flag) {
		someLeftBool = flag;
	}

    /// <summary>
    /// Steers by value and sets the matching direction flag, clearing the other, so keyboard and
    /// accelerometer steering stand aside while it is nonzero; zero clears both.
    /// </summary>
    public void doTurn (float aValue) {
        if (aValue > 0) {
            someLeftBool = false;
            someRightBool = true;
        } else if (aValue < 0) {
            someRightBool = false;
            someLeftBool = true;
        } else {
            someRightBool = false;
            someLeftBool = false;
        }
        
		steerValue = aValue;
    }
	
	public void doTurnRight (bool flag) {
		someRightBool = flag;
	}

    /// <summary>
    /// Maps a 0..1 slider to -1..1 steering: 0.25 gives -0.5 (left), 0.5 centres and clears both
    /// flags, and 1 gives full right.
    /// </summary>
    public void doSliderTurn (float aValue) {
        float sliderTemp = (aValue - 0.5f) * 2;
        if (sliderTemp < 0) {
            someLeftBool= true;
        } else if (sliderTemp > 0) {
            someRightBool = true;
        } else {
            someLeftBool = false;
            someRightBool = false;
        }
        
        steerValue = sliderTemp;
    }

    /// <summary>
    /// Centres the slider widget and the steering value together.
    /// </summary>
    public void doResetSteering() {
        steeringSlider.sliderValue = 0.5f;
		doSliderTurn(0.5f);
    }
    
    /// <summary>
    /// Full handbrake plus the GUI hold flag that blocks the keyboard handbrake; auto-accelerate is
    /// suspended while it is held.
    /// </summary>
    public void doHandbrake (bool flag) {
        if (flag) {
            m_autoAccelerate = false;  
        } else {
            m_autoAccelerate = autoAccelerate;
        }
        
        someHandbrakeBool = flag;
        if (flag) {
            handbrakeValue = 1.0f;
        } else {
            handbrakeValue = 0.0f;
        }
    }

    /// <summary>
    /// Sets the boost flag, sends applyBoost to the car object, and gives full throttle while
    /// boosting or releases it otherwise.
    /// </summary>
    public void doBoost (bool flag) {
        someBoostBool = flag;
        currentCarObject.SendMessage("applyBoost", flag, SendMessageOptions.DontRequireReceiver);
        doAccelerate(flag);
    }

    /// <summary>
    /// Ignored while connected to Photon. Clears elapsedTime so processSlowMo does not count time
    /// gathered before the toggle; the button is enabled when slow motion starts.
    /// </summary>
    public void ToggleSlowMo()
    {
        if (PhotonNetwork.connected)
            return;

        elapsedTime = 0;
        carMain._ToggleSlowMo();
        if (carMain.isSlowMo)
            slowmoButton.MakeEnabled();
    }

    /// <summary>
    /// Clears the boost flag before anything else, so processNos stops draining even with no car
    /// bound; then puts the car back in the Normal physics state and takes the camera out of boost
    /// view.
    /// </summary>
    public void NosOff()
    {
        someBoostBool = false;
        
        if (CarObject == null) return;
        
        CarObject.SendMessage("ChangeState", CarPhysicsController.CarPhysicsState.Normal);

        if (mainCamera == null)
        {
            mainCamera = GameObject.Find("MainCamera");
        }

        mainCamera.SendMessage("_BoostCamera", someBoostBool, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Guard that lets SaveConsumed write only once per level.
    /// </summary>
    bool consumedSaved;

    /// <summary>
    /// Saves what this level spent of the bought stock, once a level, as InitializeFreeMode's
    /// RegisterStats does: a consumed count is saved only while it stays within its stock.
    /// </summary>
    public void SaveConsumed()
    {
        if (consumedSaved) return;
        consumedSaved = true;
        SaveConsumed("NOS", "ConsumedNos", consumedNos);
        SaveConsumed("SMOKE", "ConsumedSmoke", consumedSmoke);
        SaveConsumed("EFFECT", "ConsumedEffect", consumedEffect);
    }

    /// <summary>
    /// Adds this level's use to the stored consumed count only if the total stays within the stored
    /// stock; with 3 stored, 2 used and stock 4 the total 5 exceeds 4, so nothing is written.
    /// </summary>
    static void SaveConsumed(string stock, string key, int used)
    {
        int consumed = PlayerPrefsWrapper.GetInt(key) + used;
        if (consumed <= PlayerPrefsWrapper.GetInt(stock))
            PlayerPrefsWrapper.SetInt(key, consumed);
    }

    /// <summary>
    /// availableNos is this level's stock after Start subtracted earlier use, and consumedNos
    /// counts uses during the level; their difference is what the label shows and what NosOn
    /// checks.
    /// </summary>
    [HideInInspector]
    public int availableNos;
    public int consumedNos;
    /// <summary>
    /// Adds stock during play; the label is clamped at 0.
    /// </summary>
    public void AddNos (int count) {
        availableNos += count;

        int bal = availableNos - consumedNos;
        if (bal < 0)
            bal = 0;

        nosButton.SetLabel(bal.ToString());
    }

    public void AddEffect (int count) {
        availableEffect += count;
        
        int bal = availableEffect - consumedEffect;
        if (bal < 0)
            bal = 0;
        
        effectsButton.SetLabel(bal.ToString());
    }

    public static int supplyRefillTime = 28800;
    public static int portalRefillTime = 28800;

    public long lastSupplyUseTime = 0;

    public long lastPortalUseTime = 0;

    public GameObject axleButton;
    public ProgressButton sirenButton;

    public GameObject supplyButton;
    public GameObject portalButton;

    public progressBarGUI supplyProgress;
    public UILabel supplyLabel;

    public progressBarGUI portalProgress;
    public UILabel portalLabel;

    public GameObject add10NosEffect;

    /// <summary>
    /// Starts a boost only with a full tank and stock left, spending one unit, which
    /// GameData.NosUsed records. It then puts the car in the Noose physics state and the camera in
    /// boost view; processNos drains the tank from here and NosOff ends the boost. CarObject must
    /// be set.
    /// </summary>
    public void NosOn () {
        if (readyTimeNos < nosTankMax)
        {
            return;
        }

        int aval = availableNos - consumedNos;
        if (aval > 0)
        {
            consumedNos += 1;
            GameData.NosUsed();
        }
        else
        {
            return;
        }

        aval = availableNos - consumedNos;
        if (aval < 0)
            aval = 0;
        
        nosButton.SetLabel(aval.ToString());

        elapsedTimeNos = 0;
        
        someBoostBool = true;
        CarObject.SendMessage("ChangeState", CarPhysicsController.CarPhysicsState.Noose);

        nosButton.InUse();

        if (mainCamera == null)
        {
            mainCamera = GameObject.Find("MainCamera");
        }

        mainCamera.SendMessage("_BoostCamera", someBoostBool, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Shows the add-NOS effect object for two seconds of scaled game time, then hides it.
    /// </summary>
    IEnumerator _ShowAdd10NosEffect()
    {
        add10NosEffect.SetActive(true);
        yield return new WaitForSeconds(2);
        add10NosEffect.SetActive(false);
    }

    public void ShowAdd10NosEffect()
    {
        StartCoroutine(_ShowAdd10NosEffect());
    }

    public Animator mainCamAnim;

    [HideInInspector]
    public int availableSmoke;
    public int consumedSmoke;
    public void SmokeOff()
    {
        someBoostBoolSmoke = false;
    }

    public void AddSmoke(int count)
    {
        availableSmoke += count;

        int bal = availableSmoke - consumedSmoke;
        if (bal < 0)
            bal = 0;

        smokeButton.SetLabel(bal.ToString());
    }

    /// <summary>
    /// Same gating as NosOn; the smoke runs on a CarSmoke component, added to the car if missing,
    /// and receives smokeTankMax through ApplySmoke.
    /// </summary>
    public void SmokeOn()
    {
        if (readyTimeSmoke < smokeTankMax)
        {
            return;
        }

        int aval = availableSmoke - consumedSmoke;
        if (aval > 0)
        {
            consumedSmoke += 1;
            GameData.SmokeUsed();
        }
        else
        {
            return;
        }

        aval = availableSmoke - consumedSmoke;
        if (aval < 0)
            aval = 0;

        smokeButton.SetLabel(aval.ToString());

        elapsedTimeSmoke = 0;

        someBoostBoolSmoke = true;

        CarSmoke cSmoke = CarObject.GetComponent<CarSmoke>();
        if (cSmoke == null) cSmoke = CarObject.AddComponent<CarSmoke>();
        
        cSmoke.ApplySmoke(smokeTankMax);

        smokeButton.InUse();
    }

    public int availableEffect;
    public int consumedEffect;
    /// <summary>
    /// Ends the effect and clears effectToUse so EffectOn can start another.
    /// </summary>
    public void EffectOff()
    {
        someBoostBoolEffect = false;
        effectToUse = string.Empty;
    }

    /// <summary>
    /// True once the button has been enabled after the latest refill, so processEffect enables it
    /// only once.
    /// </summary>
    private bool effectChildEnabled = false;
    /// <summary>
    /// Needs a full tank, no active effect and stock left; using the last unit disables the button
    /// for the level. The effect name comes from EncryptedPlayerPrefs, TNT by default, and goes to
    /// this GameObject as SetMyEffect and then ShowEffect.
    /// </summary>
    public void EffectOn()
    {
        if (readyTimeEffect < effectTankMax)
        {
            return;
        }

        if (!string.IsNullOrEmpty(effectToUse))
        {
            Debug.LogError("You already use effect " + effectToUse);
            return;
        }

        int aval = availableEffect - consumedEffect;
        if (aval > 0)
        {
            consumedEffect += 1;
            GameData.EffectUsed();

            aval = availableEffect - consumedEffect;
            if (aval <= 0)
            {
                disableEffectButton();
            }
        }
        else
        {
            return;
        }

        aval = availableEffect - consumedEffect;
        if (aval < 0)
            aval = 0;

        effectsButton.SetLabel(aval.ToString());

        elapsedTimeEffect = 0;

        someBoostBoolEffect = true;
       
        effectToUse = EncryptedPlayerPrefs.GetString("EffectPrefab", "TNT");

        gameObject.SendMessage("SetMyEffect", effectToUse, SendMessageOptions.DontRequireReceiver);
        gameObject.SendMessage("ShowEffect", effectToUse, SendMessageOptions.DontRequireReceiver);

        effectsButton.InUse();
        effectChildEnabled = false;
    }

    public GameObject raceTimerButton;

    private UITextureDynamic nosIcon;

    /// <summary>
    /// Flips traction between axle values 1 and 2, sending OnFourWheel or OnRearWheel to the car
    /// and setting hazardsOn false for 2 and true for 1; any other value is left unchanged.
    /// </summary>
    public void ToggleAxle () {
        if (currentCarSettings.tractionAxle == 1) {
            currentCarSettings.tractionAxle = 2;
			if (currentCarObject != null) {
                currentCarObject.SendMessage("OnFourWheel", SendMessageOptions.DontRequireReceiver);
			}
			if (currentCarControl != null) {
				currentCarControl.hazardsOn = false;
			}
        } else if (currentCarSettings.tractionAxle == 2) {
            currentCarSettings.tractionAxle = 1;
			if (currentCarObject != null) {
                currentCarObject.SendMessage("OnRearWheel", SendMessageOptions.DontRequireReceiver);
			}
			if (currentCarControl != null) {
				currentCarControl.hazardsOn = true;
			}
        }
    }

    /// <summary>
    /// Spawns at every SupplySpawnPoint. Only if at least one exists does it record
    /// NetworkLobby.ServerTime as the last use, save it, hide the icon and disable the button's
    /// collider so it cannot be pressed again.
    /// </summary>
    public void ToggleSupply()
    {
        Debug.Log("ToggleSupply clicked");
		SupplySpawnPoint[] spawnPoints = FindObjectsOfType<SupplySpawnPoint>();
		if (spawnPoints != null && spawnPoints.Length > 0) {
			for (int i = 0; i < spawnPoints.Length; ++i) {
				spawnPoints[i].Spawn();
			}
            lastSupplyUseTime = NetworkLobby.ServerTime;
            PlayerPrefsWrapper.SetString("supply_last_use", lastSupplyUseTime.ToString());

            utiles.enableChildrenByName(supplyButton.transform, false, "icon");
            supplyButton.collider.enabled = false;

            GameData.SupplyUsed();
        }
    }

    /// <summary>
    /// Spawns at the first BallSpawnPoint that FindObjectOfType returns, if there is one.
    /// </summary>
    public void CreateBall()
    {
        Debug.Log("CreateBall clicked");
        BallSpawnPoint bs = FindObjectOfType<BallSpawnPoint>() as BallSpawnPoint;
        if (bs != null)
        {
            bs.Spawn();
        }
    }

    public void TogglePortal()
    {
        Debug.Log("TogglePortal clicked");
        if (PortalSpawner.instance != null)
        {
            PortalSpawner.instance.InsertPortal();
        }
    }

    /// <summary>
    /// Unregisters from GameData.Current so it holds no reference to this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        GameData.Current.rInput = null;
    }
}
