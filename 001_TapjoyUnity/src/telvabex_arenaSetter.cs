/*
 * Disables itself on Start with an error log; OnSelectItem stores an unlocked level's name under
 * "scene" and ignores locked ones.
 */
using UnityEngine;

public class telvabex_arenaSetter : MonoBehaviour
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
		if (li && !li.isLocked)
		{
			PlayerPrefsWrapper.SetString("scene", li.name);
			Debug.Log("you select scene " + li.name);
		}
	}

}
