using UnityEngine;

/// <summary>
/// The garage's login-streak meter: the days played in a row ("ConsecutiveDays") out of the days
/// that win the streak's reward ("RewardDays"), as the server last told.
/// </summary>
public class RewardMeter : MonoBehaviour
{
	public static RewardMeter instance;

	public UILabel label;
	public progressBarGUI bar;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		int days = PlayerPrefsWrapper.GetInt("ConsecutiveDays");
		int rewardDays = PlayerPrefsWrapper.GetInt("RewardDays");
		if (label != null)
			label.text = days + "/" + rewardDays;
		if (bar != null)
			bar.progress = rewardDays > 0 ? Mathf.Min(days, rewardDays) * 100 / rewardDays : 0;
	}
}
