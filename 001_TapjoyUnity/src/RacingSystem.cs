/*
 * Runs a single-player race against AI cars. After a 3-second countdown shown by OnGUI, Update
 * enables the player's and the AI cars' CarControl, the GUI input and the race music, and from 4
 * seconds on it counts race time and time spent off the road. Each physics step, FixedUpdate
 * disables the physics of AI cars that reached the lap target and ranks the player by lap number
 * plus track percentage. It also turns speed into km/h and counts wrong-way fines; once the player
 * completes the required laps, it freezes the results, computes a score and messages the racingHUD
 * child.
 */
using UnityEngine;
using System.Collections.Generic;

public class RacingSystem : MonoBehaviour {
	public GameObject carObject;        
    CarControl carControl;

	/// <summary>
	/// Not serialized, so it starts as the empty list Awake creates; this class never adds to it.
	/// </summary>
	[System.NonSerialized]   public List<GameObject> aiCars;

	bool			raceStarted;
	bool			raceFinished;
	/// <summary>
	/// Seconds since the scene started; it drives the countdown, the start at 3 s and the stats
	/// from 4 s.
	/// </summary>
	float			elapsed;
	public AudioClip	racingAudio;
	public string[] materialsName;
	public bool debug;
	public GUIStyle MessageStyle;

	/// <summary>
	/// Swapping the player car rebinds its AI, its CarControl and its out-of-road checker, and
	/// switches its control off.
	/// </summary>
	public GameObject CarObject{
		set {
			carObject = value;
			p = new ProRacingAI.InputParameters();

			AI4EdyVehiclePhysics physics = carObject.GetComponent<AI4EdyVehiclePhysics>();
			if(physics){
				mainCarAi = physics.GetAI();
			}

			carControl = carObject.GetComponent<CarControl>();
			if(carControl == null) {
				Debug.Log("Car Control is null");
			}
            else
            {
                carControl.enabled = false;
            }
			checker = carObject.GetComponent<OutOfRoadChecking>();
			 
		}

	}
	
	void Awake() {
		aiCars = new List<GameObject>();
        aiCars.Clear();
		p = new ProRacingAI.InputParameters();

		if (carObject != null && carObject) {
			AI4EdyVehiclePhysics physics = carObject.GetComponent<AI4EdyVehiclePhysics>();
			if(physics){
				mainCarAi = physics.GetAI();
			}

		}
	}

	void Start() {
		
		carControl = carObject.GetComponent<CarControl>();
		// The player's input drives the car: the race hands it over as each mode's start does.
		RelayGUIInput input = RelayGUIInput.instance;
		if (input != null) {
			CarMain carMain = input.GetComponent<CarMain>();
			carMain.Cars[0] = carControl;
			carMain.SelectCar(carControl);
			input.callStart();
		}
		// Four slots, matching the four labels the debug view reads.
		materialsName = new string[4];
		
		if(carControl == null) {
			Debug.Log("Car Control is null");
		}
        else
        {
            carControl.enabled = false;
        }
		// AI cars are held back until the countdown ends, like the player's car.
		foreach(GameObject aiCar in aiCars)
		{
			CarControl aiControl = aiCar.GetComponent<CarControl>();
			aiControl.enabled = false;
		}
		
		orderList = new List<float>();
		raceFinished = false;
		checker = carObject.GetComponent<OutOfRoadChecking>();
	}
	
	void Update() {

		elapsed += Time.deltaTime;

		// Happens once, when elapsed first passes 3.
		if(!raceStarted && elapsed > 3){
			raceStarted = true;
			if(carControl) carControl.enabled = true;
			if(RelayGUIInput.instance != null) RelayGUIInput.instance.enableControls = true;


			foreach(GameObject aiCar in aiCars){
                CarControl aiControl = aiCar.GetComponent<CarControl>();
				aiControl.enabled = true;
			}

			if(audio != null){
				audio.clip = racingAudio;
				audio.Play();
			}
		}
		
		// Stats start one second after the race does, once elapsed reaches 4.
		if(elapsed < 4)
			return;
		
		if(checker != null){
			isOutOfRoad = checker.isOutOfRoad;
		}
		
		if(isOutOfRoad) totalOutOfRoadTime += Time.deltaTime;


		raceTime += Time.deltaTime;
	}
	
	/// <summary>
	/// Each call adds one out-of-road fine.
	/// </summary>
	void OnCarOutTheRoad(){
		outOfRoadFinesNumber ++;
	}
	
	void FixedUpdate() {
        // Disables the physics of every AI car that has done the required laps, on every step,
        // even after the player finishes.
        foreach (GameObject aiCar in aiCars)
        {
            AI4EdyVehiclePhysics physics = aiCar.GetComponent<AI4EdyVehiclePhysics>();
            if (physics != null)
            {
                ProRacingAI ai = physics.GetAI();
                if (ai.lapNumber >= requiredLapNumber)
                {
                    AI4EdyVehiclePhysics p = aiCar.GetComponent<AI4EdyVehiclePhysics>();
                    p.enabled = false;
                }
            }
        }
        
		// Nothing below runs once the player has finished.
		if(raceFinished == true)
			return;

			
	    trackPercentage = mainCarAi.trackPercentage;	
		lapNumber = mainCarAi.lapNumber;
		
		// Each car's progress is its track percentage plus its lap number; the player's value is
		// appended last.
		orderList.Clear();
		for(int count=0; count<aiCars.Count; count++){
			AI4EdyVehiclePhysics physics = aiCars[count].GetComponent<AI4EdyVehiclePhysics>();
			ProRacingAI ai = physics.GetAI();
			orderList.Add(ai.trackPercentage + ai.lapNumber);
		}
		
		orderList.Add(trackPercentage + lapNumber);
		orderList.Sort();
		
		// The list is sorted ascending: with values 1.2, 2.4 and 1.9 the player at 2.4 sits at
		// index 2, so order is 3 - 2 = 1, first place. When values tie, the first match has the
		// lowest index, which gives the worse place.
		for(int count=0; count<orderList.Count; count++){
			if(orderList[count] == trackPercentage + lapNumber){
				order = orderList.Count - count;
				break;
			}
		}
		
		
		
 		// Only the forward and sideways parts of the velocity count, so vertical motion is left
 		// out; the factor 3.6 turns m/s into km/h, so 20 m/s shows as 72.
 		float forwardVelocity = Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.forward);
		float sideVelocity = Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.right);
		Vector2 displacement = new Vector2(forwardVelocity, sideVelocity);
		
		float actualSpeed = displacement.magnitude;
		carSpeed = actualSpeed * 3.6f;
		
		// Counts physics steps in which progress fell and resets on any step that gains progress;
		// steps with no change leave the count as it is.
		if(trackPercentage > oldTrackPercentage){
			wrongWayTime = 0;
		}else if(trackPercentage < oldTrackPercentage){
			wrongWayTime ++;
		}
		
		bool wasWrongWay = isInWrongWay;
		
		// Once the count passes 5, the car is marked wrong-way, and each switch into that state
		// adds one fine.
		if(wrongWayTime > 5){	
			isInWrongWay = true;
		}else{
			isInWrongWay = false;
		}
		
		if(wasWrongWay == false && isInWrongWay == true){
			wrongWayFinesNumber ++;
		}
		
		oldTrackPercentage = trackPercentage;
		
		// Finishing needs a CarControl; all result fields are copied once here, and raceFinished
		// stops any further updates.
		if(lapNumber >= requiredLapNumber && carControl != null){
            foreach (GameObject go in disableAtFinish)
                go.SetActiveRecursively(false);
			raceFinished = true;
			finalOrder = order;
			finalTime = raceTime;
			finalWrongWayCount = wrongWayFinesNumber;
			finalOutOfTrackCount = outOfRoadFinesNumber;
			finalSpeedFinesCount = carObject.GetComponent<CarSpeedFines>().fines.Count;
			// Example: with 4 racers, order 1, 1 wrong-way fine, 2 off-road fines, no speed fines
			// and 95.5 s, the score is (4 - 1 + 1) * 10000 - 100 - 20 - 0 - 955 = 38925, cut to an
			// int.
			finalScore = (int)(((orderList.Count - order+1) * 10000) - (finalWrongWayCount*100) - (finalOutOfTrackCount*10) - (finalSpeedFinesCount*100) - (finalTime*10));

			Debug.LogWarning("GameIs Finished");

			// Needs a direct child named racingHUD that handles RaceIsFinished.
			GameObject hud = transform.FindChild("racingHUD").gameObject;
			hud.SendMessage("RaceIsFinished");

            if (audio)
                audio.Stop();
		}
	}

	public GUIStyle	bonusFormatStyle;
	OutOfRoadChecking checker;
	public bool isOutOfRoad;
	public int outOfRoadFinesNumber;
	float totalOutOfRoadTime;
	
	public bool isInWrongWay;
	public float wrongWayTime;
	public int wrongWayFinesNumber;
	
	float oldTrackPercentage;
	
	[HideInInspector]
	public float trackPercentage;
	[HideInInspector]
	public float carSpeed;
	[HideInInspector]
	public int lapNumber;
	public int requiredLapNumber;
	[HideInInspector]
	public int order;
	
	public ProRacingAI mainCarAi;
	protected ProRacingAI.InputParameters p;
	
	void OnGUI() {

		// Nothing is drawn without a player CarControl.
		if(carControl == null){
			return;
		}
		
		Rect messageTextLabelRect = new Rect(Screen.width * 0.1f, 0, Screen.width * 0.8f, Screen.height * 0.3f);

		if(!raceStarted){
			// Counts down 3, 2, 1; at 1.4 s, for example, it shows "Be ready 2".
			int time = 3 - (int)elapsed;
			GUI.Label(messageTextLabelRect, "Be ready " + time, MessageStyle);
		}else{
            #region Debug
            if (debug == true)
            {
                GUILayout.BeginArea(new Rect(Screen.width * 0.25f, 0, Screen.width * 0.5f, Screen.height * 0.5f));
                for (int i = 0; i < 4; i++)
                {
                    GUILayout.Label(materialsName[i]);
                }
                GUILayout.EndArea();
                



                GUI.Label(messageTextLabelRect, "Out Of Road Fines is : " + outOfRoadFinesNumber, MessageStyle);
                // Debug labels stack downward 20 pixels apart within the same rectangle.
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "Total time in out is " + totalOutOfRoadTime, MessageStyle);
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "Track Percentage is : " + trackPercentage, MessageStyle);
                messageTextLabelRect.y += 20;

                GUI.Label(messageTextLabelRect, "Lap Number is : " + lapNumber + " / " + requiredLapNumber, MessageStyle);
                messageTextLabelRect.y += 20;
                // The total number of racers is the AI count plus the player.
                GUI.Label(messageTextLabelRect, "Your Order is : " + order + " / " + (aiCars.Count + 1), MessageStyle);
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "Your Wrong way Fines number is : " + wrongWayFinesNumber, MessageStyle);
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "Your Speed is : " + carSpeed, MessageStyle);
                CarSpeedFines script = carObject.GetComponent<CarSpeedFines>();
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "Your Speed Fines is : " + script.fines.Count, MessageStyle);
                messageTextLabelRect.y += 20;
                GUI.Label(messageTextLabelRect, "����", MessageStyle);

            }
            #endregion
		}
	}
	
	public GameObject[] disableAtFinish;
	[System.NonSerialized]
	public List<float> orderList;
    public float raceTime;
    public int finalOrder;
    public float finalTime;
    public int finalWrongWayCount;
    public int finalOutOfTrackCount;
    public int finalSpeedFinesCount;
    public float finalScore;

    public string exitLevelName;
	/// <summary>
	/// Loads the scene named in the exitLevelName field.
	/// </summary>
	void Exit(){
		Application.LoadLevel(exitLevelName);
	}
    void Restart()
    {
        // Always reloads the scene named track1, whatever scene is running.
        Application.LoadLevel("track1");
    }
}
