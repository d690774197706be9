/*
 * Calls rm.Exit only when the collider belongs to the first car in rm.carMain.Cars; other
 * colliders do nothing.
 */
using UnityEngine;

public class RaceExitTrigger : MonoBehaviour
{
	[HideInInspector]
	public RaceManager		rm;
	
	public void OnTriggerEnter( Collider collision )
	{
		CarControl carControl	= utiles.GetComponetInParent<CarControl>( collision.transform );
		
		if( rm != null && rm.carMain && rm.carMain.Cars[ 0 ] == carControl )
		{
			rm.Exit();
		}
	}
}
