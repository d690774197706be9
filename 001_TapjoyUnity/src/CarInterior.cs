/*
 * Switches a car between high- and low-detail interior objects and points a direction indicator at
 * the current target. ShowInterior(true) activates the high-detail interior, steering and in-car
 * speedometer and deactivates the low-detail ones; false does the opposite, and unassigned
 * references are skipped. Start hides the interior. ReTarget takes the first target available, in
 * this order: the ChangeTarget target, the player's ball in football, the next cone in multiplayer
 * or single time trial, else null.
 */
using UnityEngine;

public class CarInterior : MonoBehaviour {

	public GameObject Interior_hi;
	public GameObject Interior_lo;
	public GameObject steering_hi;
	public GameObject steering_lo;
	public GameObject incarSpeedometer;
	public LookAtTheTarget coneDir;
		// Use this for initialization

		void Start () {
				ShowInterior(false);
		}

	public void ReTarget() {
		if (ChangeTarget.instance != null && ChangeTarget.instance.Target != null) {
			coneDir.target = ChangeTarget.instance.Target.transform;
		} else if (FootballGameController.Instance != null) {
			coneDir.moveSpeed = 5;
			coneDir.target = NetworkBall.MyBall.transform;
		} else if (InitializeMultiplayerTimeTrialMode.instance.enabled && InitializeMultiplayerTimeTrialMode.instance.nextCone) {
			coneDir.target = InitializeMultiplayerTimeTrialMode.instance.nextCone.transform;
		} else if (InitializeTimeTrialMode.instance.enabled && InitializeTimeTrialMode.instance.nextCone) {
			coneDir.target = InitializeTimeTrialMode.instance.nextCone.transform;
		} else {
			coneDir.target = null;
		}
	}

	public void ShowInterior(bool show) {
		if (Interior_hi) {
			Interior_hi.SetActive (show);
		}
		if (Interior_lo) {
			Interior_lo.SetActive (!show);
		}
		if (steering_hi) {
			steering_hi.SetActive (show);
		}
		if (steering_lo) {
			steering_lo.SetActive (!show);
		}
		if (incarSpeedometer) {
			incarSpeedometer.SetActive (show);
		}

	}
}
