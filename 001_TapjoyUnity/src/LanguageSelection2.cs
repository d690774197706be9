/*
 * Unity component that requires a popup list; when Unity calls Start, it only logs one error
 * message.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Interaction/Language Selection2")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection2 : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
        Debug.LogError("THIS IS USED");
      
	}
	
}
