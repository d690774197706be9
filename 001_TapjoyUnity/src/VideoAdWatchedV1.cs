/*
 * Records a watched video ad with a car string and a one-byte reward flag, written after the base
 * fields in that order.
 */
using System;
using UnityEngine;

public class VideoAdWatchedV1 : ActionV0 {

	//====================
	// PUBLIC VARIABLES
	//====================
	

	public string car = string.Empty;

	public bool nosReward;
	
	//====================
	// PUBLIC METHODS
	//====================
	
	public override void Write( System.IO.BinaryWriter writer ) {
		base.Write( writer );
		// Null is replaced with an empty string because BinaryWriter cannot write null;
		// GetBytesSize applies the same substitution.
		if (string.IsNullOrEmpty(car))
		{
			writer.Write(string.Empty);
		}
		else
		{
			writer.Write(car);
		}
		
		writer.Write( nosReward ? (byte)1 : (byte)0 );
	}
	
	
	public override void Read( System.IO.BinaryReader reader ) {
		base.Read( reader );
		
		car = reader.ReadString();
		
		// Only a byte value of 1 reads as true; any other value gives false.
		nosReward =  reader.ReadByte() == (byte)1;
	}

	public override int GetBytesSize()
	{
		var size = base.GetBytesSize() + GetStringBytesSize( car ?? string.Empty ) + 1;
		
		return size;
	}

	public override void Dump ()
	{
		Debug.Log( "VideoAdWatched V1 , Time = " + DateTime.FromOADate (Time) + " "  );
	}
}
