/*
 * Disables itself on Start with an error log; OnSelectItem stores the selected level's name under
 * "TimeTrialDifficult".
 */
using UnityEngine;

public class telvabex_TimeSetter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Debug.LogError("prepare to delete. should i keep this ");
		enabled = false;
	}

	void OnSelectItem(GameObject level)
	{
		LevelInformation li = level.GetComponent<LevelInformation>();
		if (li)
		{
			PlayerPrefsWrapper.SetString("TimeTrialDifficult", li.name);
			Debug.Log("you select TimeTrialDifficult " + li.name);
		}
	}

}
