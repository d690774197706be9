/*
 * Unity component that requires an NGUI popup list on the same object; each of its three methods
 * only writes an error message to the console.
 */
using UnityEngine;




[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;
	
    void Start ()
    {
        Debug.LogError("Not used any more");
    }

	void UpdateList ()
	{
	    Debug.LogError("Not used any more");
		
	}

	void OnLanguageSelection (string language)
	{
        Debug.LogError("Not used any more");
	}
}
