/*
 * Calls rm.Enter only when the touching collider's parent chain holds the first car in
 * rm.carMain.Cars.
 */
using UnityEngine;

public class RaceEnterTrigger : MonoBehaviour
{
	[HideInInspector]
	public RaceManager		rm;
	
	void Start()
	{

	}
	
	public void OnTriggerEnter( Collider collision )
	{
		CarControl carControl	= utiles.GetComponetInParent<CarControl>( collision.transform );
		
		if( rm != null && rm.carMain && rm.carMain.Cars[ 0 ] == carControl )
		{
			rm.Enter();
		}
	}
}
