/*
 * Toggles a car's interior view through the CamFixTo on the same object. Its enabled flag marks
 * the inside view. Every action looks up the CarInterior among the parents of CamFixTo's Pos
 * target and does nothing further if there is none.
 */
using UnityEngine;

public class InteriorSwitch : MonoBehaviour
{
	private static InteriorSwitch _instance;
	private CamFixTo camFixTo;
	// Use this for initialization
	void Start ()
	{
		camFixTo = GetComponent<CamFixTo>();
	}
	
	/// <summary>
	/// On first access, finds the first InteriorSwitch in the scene and caches it.
	/// </summary>
	public static InteriorSwitch instance
	{
		get
		{
			if(_instance == null)
			{
				_instance  = FindObjectOfType<InteriorSwitch>();
			}
			return _instance;
		}
	}

	public void CallRetarget()
	{
		bool isShowInside = camFixTo.enabled;
		CarInterior carInterior = camFixTo.Pos.GetComponentInParent<CarInterior>();
		
		if(isShowInside)
		{
			if(carInterior != null)
		        carInterior.ReTarget();
			
		}
	}
	
	/// <summary>
	/// Outside view: asks ChangeTarget to switch to normal, then hides the interior. Inside view:
	/// retargets, then shows the interior.
	/// </summary>
	void Next()
	{
		bool isShowInside = camFixTo.enabled;
		
	    if(isShowInside)
		{
		}
		else 
		{
			if(ChangeTarget.instance!=null)
			ChangeTarget.instance.SwitchToNormal();
		}
		
		CarInterior carInterior = camFixTo.Pos.GetComponentInParent<CarInterior>();

		if(isShowInside && carInterior != null)
		    carInterior.ReTarget();
			
		if(carInterior == null) 
			return;
		
		carInterior.ShowInterior(isShowInside);
	}

    public void EnableHighRes()
    { 
		CarInterior carInterior = camFixTo.Pos.GetComponentInParent<CarInterior>();
        if (carInterior == null)
            return;
        carInterior.ShowInterior(true);
    }

	/// <summary>
	/// Calls Next, so the result depends on whether CamFixTo is enabled at the time of the call.
	/// </summary>
	public void DisableHighRes()
    {
		Next();
	}
}
