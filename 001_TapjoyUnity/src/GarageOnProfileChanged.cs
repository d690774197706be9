/*
 * Refreshes the garage when the user's profile data changes. It reruns the Start of the menu init,
 * language detection and name checker components, then selects the car button whose name matches
 * the stored body model. Start resets the ClubEvent pref to "false".
 */
using UnityEngine;

public class GarageOnProfileChanged : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		PlayerPrefsWrapper.SetString("ClubEvent", "false");
	}
	
	void OnEnable()
	{
		
	}
	
	void OnUserDataChanged()
	{
		telvabex_mainMenu_init iMenu = GameObject.FindObjectOfType(typeof(telvabex_mainMenu_init)) as telvabex_mainMenu_init;
		
		iMenu.Start();
		
		DetectLanguageOnStart lelanguage = GameObject.FindObjectOfType(typeof(DetectLanguageOnStart)) as DetectLanguageOnStart;
		
		lelanguage.Start();
		
		
		EnterNameChecker nameChecker = GameObject.FindObjectOfType(typeof(EnterNameChecker)) as EnterNameChecker;
		
		nameChecker.Start();
		
		GameObject cameraParent = GameObject.Find("_Inst_GarageScene");
		
		UIGridSelected gameCamera = utiles.findChildByName<UIGridSelected>(cameraParent,"camera" , false);
		
		// selected car
		CarInformations[] allButtons = GameObject.FindObjectsOfType(typeof(CarInformations)) as CarInformations[];
		
		string carName = PlayerPrefsWrapper.GetString("car_body_model" , "no car" );
		
		for (int i = 0; i < allButtons.Length; i++)
		{
			if (carName == allButtons[i].GetCarName())
			{
				// The old selection is told it is unselected before the selection is forced to the
				// matching car.
				gameCamera.Selected.SendMessage("OnUnSelectItem");
				gameCamera.ForceSelected(allButtons[i].gameObject);
				return;
			}
		}
		
		// This is reached only when no button matches the saved car name, and the selection stays
		// as it was.
		Debug.LogError(" can not find car " + carName);
	}
}
