/*
 * Shows a five-second countdown panel, then asks AdManager to show the ad playlist and destroys
 * itself. StartTimer activates the object, resets the timer, label and progress bar, and sets the
 * car button to the given car id. Update drains remainingTime each frame and refreshes the label
 * about once per second through UpdateTimer, which calls FinishTimer at zero. Close destroys the
 * panel without showing ads.
 */
using UnityEngine;
using System;

public class AdsPlaylist : MonoBehaviour {
	public UILabel textLabel;
	public CarButton carButton;
	public progressBarGUI progressBar;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// for countdown timer
	bool    startTimer = false;
	float elapsed = 0f;
	float interval = 1f;
	float totalTime = 5;
	float remainingTime = 5;
	String carId;
	public void StartTimer(String cId)
	{
		carId = cId;
		gameObject.SetActive(true);
		startTimer = true;

		totalTime = 5f;
		remainingTime = 5f;
		textLabel.text = ((int)remainingTime).ToString();

		// Starts full: 5 / 5 * 100 gives 100.
		float p = (remainingTime / totalTime) * 100f;
		progressBar.progress = (int)p;

		//init car view
		GameObject _Scene = GameObject.Find("_Inst_GarageScene");
		if (_Scene != null)
		{
			GameObject carView = utiles.findChildByName(_Scene, "carView");
			UIGridSelected grid = utiles.findChildByName<UIGridSelected>(carView, "camera");
			if (grid != null) {
				this.carButton.grid = grid;
				this.carButton.SetCar(cId);
			}
		}
	}
	
	public void FinishTimer()
	{
		startTimer = false;
		AdManager.ShowAdPlaylist();
		Destroy(gameObject);
	}
	
	public void Close()
	{
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void    Update () 
	{
			if (!startTimer) {
					return;
			}

			remainingTime -= Time.deltaTime;
			
			float p = (remainingTime / totalTime) * 100f;
			progressBar.progress = (int) p;

			elapsed += Time.deltaTime;
			// The label and the finish check run only once a whole interval has built up, while
			// the progress bar above updates every frame.
			if (elapsed >= interval) {
				elapsed = 0f;
			} else {
				return;
			}
			
			UpdateTimer();
	}

	void    UpdateTimer()
	{
		if (remainingTime <= 0) {
				FinishTimer();
				return;
		}
		
		// Ceil rounds up, so 3.98 seconds left shows as 4.
		textLabel.text = ((int)Mathf.Ceil(remainingTime)).ToString();
	}
	
	void    OnDestroy () 
	{	
	}
}
