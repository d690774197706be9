/*
 * Detects goals and runs the celebration and ball reset for one team's goal. A goal counts only
 * when the local ball, NetworkBall.MyBall, enters the trigger. Online, only the master client
 * records it and hands it to the multiplayer mode. Offline, it goes straight to GotFootballGoalV2.
 * Each goal handler parks the ball hidden and frozen inside the goal, plays the effect and fan
 * cheer, and schedules center_ball. center_ball waits one more second before unfreez_ball puts
 * every ball back at the centre spawn. Online, unfreez_ball also starts the on-screen counter
 * chain, where each step shows its counter for one second.
 */
using UnityEngine;
using System.Collections;

public class FootballGoal : MonoBehaviour {
	
	public FootballTeam Team;

	public GameObject goalEffect;
    public GameObject selfGoalEffect;
    public float disableGoalEffectAfter;


    public GameObject teamFans;
    /// <summary>
    /// Filled in Start only when teamFans is set; the animation methods return early while it is
    /// null.
    /// </summary>
    MeshAnimator[] meshAnimators;

	
	// Use this for initialization
	void Start () {
	    if (teamFans != null)
        {
            meshAnimators = teamFans.GetComponentsInChildren<MeshAnimator>();
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Stays 0 until the first goal recorded on this client, which is what OnTriggerStay measures
    /// against.
    /// </summary>
    float lastGoalTime;

    void OnTriggerEnter(Collider other)   {
        if (NetworkBall.MyBall == null) return;
        // Only the local ball scores; other networked balls entering the goal are ignored.
        if (other.transform != NetworkBall.MyBall.transform)
            return;

        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.isMasterClient)
            {
                lastGoalTime = Time.timeSinceLevelLoad;
                InitializeMultiplayerTimeTrialMode.instance.GotFootballGoal(this);
            }
        }
        else
        {
            lastGoalTime = Time.timeSinceLevelLoad;
            // Offline, the last player to hit the ball gets the goal, the style GUI is not shown,
            // and 0 is passed as the server time.
            GotFootballGoalV2(NetworkBall.lastBallHitted.photonView.owner, false, 0);
        }
    }

    /// <summary>
    /// A ball resting in the goal re-runs goal detection once 25 seconds have passed since
    /// lastGoalTime. For example, a goal at 10 s is ignored by a stay at 30 s (delta 20) but
    /// repeated at 36 s (delta 26).
    /// </summary>
    void OnTriggerStay(Collider collision)
    {
        float delta = Time.timeSinceLevelLoad - lastGoalTime;
        if (delta < 25f)
        {
            return;
        }
        OnTriggerEnter(collision);
    }

    void doNormalAnimation()
    {
        if (meshAnimators == null)
        {
            return;
        }
        foreach (MeshAnimator mc in meshAnimators)
        {
            mc.Play("SoccerCheer");
        }
    }

    void doCheerAnimation()
    {
        if (meshAnimators == null)
        {
            return;
        }
        // Cancelling first keeps a revert still pending from an earlier goal from cutting this
        // cheer short.
        CancelInvoke("doNormalAnimation");
        foreach (MeshAnimator mc in meshAnimators)
        {
            mc.Play("SoccerCheerStanding");
        }
        Invoke("doNormalAnimation", disableGoalEffectAfter);
    }
    
    /// <summary>
    /// The ball is moved onto the goal, hidden and has its position frozen so it stays put during
    /// the effect. The scoring team is read from the player's "FootballTeam" custom property,
    /// stored as an int. A null player, or one without that property, leaves it as None. After
    /// disableGoalEffectAfter seconds center_ball starts the reset, and the style GUI opens for the
    /// first enabled mode among free, time trial and multiplayer.
    /// </summary>
    public void GotFootballGoal(PhotonPlayer byPlayer, bool showStyle = true)
    {
        NetworkBall ball = NetworkBall.MyBall; //get best to reset physics whiel displaying effect. all balls reset after effect.

        ball.transform.position = this.transform.position;
        ball.renderer.enabled = false;
        ball.rigidbody.constraints = RigidbodyConstraints.FreezePosition;

        for (int i = 0; i < NetworkBall.all.Count; i++)
        {
            ball = NetworkBall.all[i];
        }

        bool isItMyTeam = false;
        FootballTeam LastHitBallTeam = FootballTeam.None;
        if (byPlayer == null)
        {
            Debug.LogError("photon player is null");
        }
        else
        {
            if (byPlayer.customProperties.ContainsKey("FootballTeam"))
            {
                LastHitBallTeam = (FootballTeam)(int)byPlayer.customProperties["FootballTeam"];
            }
        }
        isItMyTeam = LastHitBallTeam == this.Team;

        spawnEffect();

        doCheerAnimation();
        Invoke("center_ball", disableGoalEffectAfter);
        if (InitializeFreeMode.instance != null && InitializeFreeMode.instance.enabled && showStyle)
        {
            InitializeFreeMode.instance.ShowStyleGuiForGoal();
        }
        else if (InitializeTimeTrialMode.instance != null && InitializeTimeTrialMode.instance.enabled && showStyle)
        {
            InitializeTimeTrialMode.instance.ShowStyleGuiForGoal();
        }
        else if (InitializeMultiplayerTimeTrialMode.instance != null && InitializeMultiplayerTimeTrialMode.instance.enabled && showStyle)
        {
            InitializeMultiplayerTimeTrialMode.instance.ShowStyleGuiForGoal();
        }

        //clear hits in anycase.
        NetworkBall.ClearHits();
    }

    /// <summary>
    /// Does the same as GotFootballGoal, but shortens the celebration by the time passed since
    /// serverTime. That keeps clients in step when the goal message arrives late.
    /// </summary>
    public void GotFootballGoalV2(PhotonPlayer byPlayer, bool showStyle, int serverTime)
    {
        NetworkBall ball = NetworkBall.MyBall; //get best to reset physics whiel displaying effect. all balls reset after effect.

        ball.transform.position = this.transform.position;
        ball.renderer.enabled = false;
        ball.rigidbody.constraints = RigidbodyConstraints.FreezePosition;

        for (int i = 0; i < NetworkBall.all.Count; i++)
        {
            ball = NetworkBall.all[i];
        }

        bool isItMyTeam = false;
        FootballTeam LastHitBallTeam = FootballTeam.None;
        if (byPlayer == null)
        {
            Debug.LogError("photon player is null");
        }
        else
        {
            if (byPlayer.customProperties.ContainsKey("FootballTeam"))
            {
                LastHitBallTeam = (FootballTeam)(int)byPlayer.customProperties["FootballTeam"];
            }
        }
        isItMyTeam = LastHitBallTeam == this.Team;

        spawnEffect();

        doCheerAnimation();

        // Example: with disableGoalEffectAfter at 3, a clock of 5000 ms and a serverTime of 4200,
        // diff is 800 ms. That is 0.8 s, so center_ball runs after 2.2 s. Any lag of 3 s or more
        // is clamped to 0.01 s.
        uint diff = (uint)(PhotonNetwork.TimeInMilliSeconds - serverTime);
        float diffSeconds = ((float) diff * 0.001f);
        float timeForThisGoal = Mathf.Clamp(disableGoalEffectAfter - diffSeconds, 0.01f, disableGoalEffectAfter);

        //emulate that goal was scored at serverTime
        Invoke("center_ball", timeForThisGoal);

        if (InitializeFreeMode.instance != null && InitializeFreeMode.instance.enabled && showStyle)
        {
            InitializeFreeMode.instance.ShowStyleGuiForGoal();
        }
        else if (InitializeTimeTrialMode.instance != null && InitializeTimeTrialMode.instance.enabled && showStyle)
        {
            InitializeTimeTrialMode.instance.ShowStyleGuiForGoal();
        }
        else if (InitializeMultiplayerTimeTrialMode.instance != null && InitializeMultiplayerTimeTrialMode.instance.enabled && showStyle)
        {
            InitializeMultiplayerTimeTrialMode.instance.ShowStyleGuiForGoal();
        }

        //clear hits in anycase.
        NetworkBall.ClearHits();
    }

    /// <summary>
    /// Adds a fixed one-second pause after the effect before the ball is released.
    /// </summary>
    void center_ball()
    {
        Invoke("unfreez_ball",1.0f);
    }

    void unfreez_ball()
    {
        NetworkBall ball = NetworkBall.MyBall;
        if (ball == null)
        {
            Debug.LogError("ball is null");
            return;
        }

        ball.renderer.enabled = true;
        ball.rigidbody.constraints = RigidbodyConstraints.None;
        // The ball is placed at the centre only after its constraints are lifted, and both
        // velocities are zeroed so it does not carry old motion.
        ball.transform.position = FootballGameController.Instance.CenterSpawn.position;
        ball.rigidbody.velocity = Vector3.zero;
        ball.rigidbody.angularVelocity = Vector3.zero;

        // Every ball in NetworkBall.all is moved to the centre spawn as well, not just the local
        // one.
        for (int i = 0; i < NetworkBall.all.Count; i++)
        {
            ball = NetworkBall.all[i];
            ball.transform.position = FootballGameController.Instance.CenterSpawn.position;
        }

        if (PhotonNetwork.connected)
        {
            // Online, the car is repositioned and the chain starts at ShowGo, skipping the 3-2-1
            // steps.
            InitializeMultiplayerTimeTrialMode.instance.SetFootballCarPos(InitializeMultiplayerTimeTrialMode.instance.rigidPlayer);
            StartCoroutine(ShowGo());
        }
    }

    /// <summary>
    /// Each step first hides the counters and ends if the multiplayer game is over. Otherwise it
    /// shows its counter for one second, then stops every coroutine on this component and starts
    /// the next step. The order is 3, 2, 1, Go, then hide.
    /// </summary>
    IEnumerator	Show3()
    {
        if (PhotonNetwork.connected)
        {
            if (InitializeMultiplayerTimeTrialMode.instance.isGameOver)
            {
                PlayMakerProxy.Instance.HideCounters();
                yield break;
            }
        }
        PlayMakerProxy.Instance.ShowCounter3();

        yield return new WaitForSeconds(1.0f);

        StopAllCoroutines();

        yield return StartCoroutine(Show2());
    }
    IEnumerator	Show2()
    {
        if (PhotonNetwork.connected)
        {
            if (InitializeMultiplayerTimeTrialMode.instance.isGameOver)
            {
                PlayMakerProxy.Instance.HideCounters();
                yield break;
            }
        }
        PlayMakerProxy.Instance.ShowCounter2();

        yield return new WaitForSeconds(1.0f);

        StopAllCoroutines();


        yield return StartCoroutine(Show1());
    }
    IEnumerator	Show1()
    {
        if (PhotonNetwork.connected)
        {
            if(InitializeMultiplayerTimeTrialMode.instance.isGameOver)
            {
                PlayMakerProxy.Instance.HideCounters();
                yield break;
            }
        }
        PlayMakerProxy.Instance.ShowCounter1();

        yield return new WaitForSeconds(1.0f);

        StopAllCoroutines();


        yield return StartCoroutine(ShowGo());
    }
    IEnumerator	ShowGo()
    {
        if (PhotonNetwork.connected)
        {
            if (InitializeMultiplayerTimeTrialMode.instance.isGameOver)
            {
                PlayMakerProxy.Instance.HideCounters();
                yield break;
            }
        }
        PlayMakerProxy.Instance.ShowCounterGo();

        yield return new WaitForSeconds(1.0f);

        StopAllCoroutines();


        yield return StartCoroutine(Hide321Go());
    }
    
    IEnumerator Hide321Go()
    {
        Debug.Log("Hide321Go");
        PlayMakerProxy.Instance.HideCounters();
        StopAllCoroutines();
        yield break;
    }
    
    /// <summary>
    /// The effect turns off after disableGoalEffectAfter seconds, through the same delay used for
    /// the cheer.
    /// </summary>
    void spawnEffect()
    {
        if (goalEffect != null)
        {
            goalEffect.SetActive(true);
            Invoke("disableEffect", disableGoalEffectAfter);
        }
    }

    void spawnSelfGoalEffect()
    {
        if (selfGoalEffect != null)
        {
            selfGoalEffect.SetActive(true);
            Invoke("disableEffect", disableGoalEffectAfter);
        }
    }

    void disableEffect()
    {
        goalEffect.SetActive(false);
       if(selfGoalEffect) selfGoalEffect.SetActive(false);
    }

}
