/*
 * Holds the shared football state: team scores, the joined cars, the ball's centre spawn point and
 * the score card labels. Instance is set in Awake, so other components can reach it from their
 * Start or from later callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootballGameController : MonoBehaviour {

    [HideInInspector]
    public int redTeamScore;
    [HideInInspector]
    public int blueTeamScore;
    public List<NetworkRigidbody> Players;
    public Transform CenterSpawn; 
    public static FootballGameController Instance;

    public GameObject GoalEffect;

    public FootballGoal redGoal;
    public FootballGoal blueGoal;

    public CameraControl camControl;
    public GameObject ScoreCard;
    UILabel[] ScoreLabels;

    /// <summary>
    /// Labels are matched by name, ignoring case, and the "team" test runs first. For example
    /// "RedTeam" is skipped, "RedScore" gets redScore, and "Points" gets "-". The method returns at
    /// once until Start has filled ScoreLabels.
    /// </summary>
    public void UpdateScoreBoard(int blueScore, int redScore)
    {
        if (ScoreLabels == null) return;

        foreach (UILabel lab in ScoreLabels)
        {
            if (lab.name.ToLower().Contains("team")) //skip team label
                continue;

            if (lab.name.ToLower().Contains("red"))
            {
                lab.text = redScore.ToString();
            }
            else if (lab.name.ToLower().Contains("blue"))
            {
                lab.text = blueScore.ToString();
            }
            else
            {
                lab.text = "-";//if we couldn't identify the type, then it doesn't matter. what were stats are anyway?
            }
        }
    }


    void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
	    camControl = (CameraControl) FindObjectOfType(typeof(CameraControl));
        if (ScoreCard != null)
        {
            ScoreLabels = ScoreCard.GetComponentsInChildren<UILabel>();
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    

    
}
