/*
 * Cycles a game-length label through times, in minutes, saving the choice as seconds under
 * "gameTime".
 */
using UnityEngine;

public class telvabex_changeTimeButton : MonoBehaviour
{
	public int[] times;
	public UILabel timeLabel;
	// Use this for initialization
	void Start ()
	{

	}

	void OnEnable()
	{
		if (times.Length > 0)
		{
			bool found = false;
			int gameTime = PlayerPrefsWrapper.GetInt("gameTime", -1);
			// A missing value is written as 300 seconds; a stored minute count not in times falls
			// back to times[0].
			if (gameTime == -1)
			{
				gameTime = 5 * 60;
				PlayerPrefsWrapper.SetInt("gameTime", 5 * 60);
			}
			int gameTimeInMin = gameTime / 60;
			foreach (int t in times)
			{
				if (t == gameTimeInMin)
				{
					found = true;
					break;
				}
			}
			if (found)
			{
				timeLabel.text = (gameTime / 60).ToString();
			}
			else
			{
				timeLabel.text = times[0].ToString();
				PlayerPrefsWrapper.SetInt("gameTime", times[0] * 60);
			}
		}
	}

	void OnClick()
	{
		for (int i = 0; i < times.Length; i++)
		{
			if (times[i].ToString() == timeLabel.text)
			{
				int r = i + 1;
				if (r >= times.Length)
				{
					// Wraps to the first entry: with times {3, 5, 10} and label "10", the next is
					// 3, stored as 180.
					r = 0;
				}
				timeLabel.text = times[r].ToString();
				PlayerPrefsWrapper.SetInt("gameTime", times[r] * 60);
				break;
			}
		}
	}
}
