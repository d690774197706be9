/*
 * Records the finger index and position, fires OnTap and sends the "OnTap" message. RaiseTap
 * always returns true, and tapMode is not read here.
 */
using UnityEngine;

[AddComponentMenu("FingerGestures/Toolbox/Tap")]
public class TBTap : TBComponent
{
	public enum TapMode
	{
		SingleTap,
		DoubleTap,
	}
	
	public TapMode tapMode = TapMode.SingleTap;

	public Message message = new Message("OnTap");

	public event EventHandler<TBTap> OnTap;

	public bool RaiseTap( int fingerIndex, Vector2 fingerPos )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;

		if( OnTap != null )
			OnTap(this);

		Send( message );

		return true;
	}
}
