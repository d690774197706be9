using UnityEngine;

/// <summary>
/// Mirrors CarControl.sirenOn onto the siren object each frame, calling SetActive only when the
/// state differs. Start resets sirenOn to false and looks up the child named Siren if none is
/// assigned.
/// </summary>
public class PoliceSiren : MonoBehaviour 
{
	private	CarControl	carControl;
	public	Transform	sirenObject;
	
	
	void Start () 
	{
		if (carControl == null)
		{
			carControl	= gameObject.GetComponent<CarControl>();
		}
		
		if (sirenObject == null)
		{
			sirenObject = utiles.findChildByName<Transform>(transform, "Siren", false);
		}
		
		carControl.sirenOn	= false;
	}
	
	
	void Update () 
	{
		if (carControl == null || sirenObject == null)
			return;
		
		if (carControl.sirenOn)
		{
			if (!sirenObject.gameObject.activeSelf)
			{
				sirenObject.gameObject.SetActive(true);
			}
		}
		else
		{
			if (sirenObject.gameObject.activeSelf)
			{
				sirenObject.gameObject.SetActive(false);
			}
		}
	}
}
