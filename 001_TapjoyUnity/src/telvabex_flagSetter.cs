/*
 * OnSelectItem stores the chosen flag's fileName under "driver_flag_texture" in PlayerPrefsWrapper
 * and logs it.
 */
using UnityEngine;

public class telvabex_flagSetter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}

	void OnSelectItem(GameObject flag)
	{
		flagInformation li = flag.GetComponent<flagInformation>();
		if (li)
		{
			PlayerPrefsWrapper.SetString("driver_flag_texture", li.fileName);
			Debug.Log("you select flag " + li.fileName);		
		}
	}

}
