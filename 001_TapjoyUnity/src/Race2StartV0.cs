/*
 * Marks a start action with no extra fields: Write and Read call only the base, and Dump prints
 * Time as a date.
 */
using System;
using UnityEngine;

public class Race2StartV0 : ActionV0 {

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
    }

    public override void Dump ()
    {
        Debug.Log( "Race 2 Start , Time = " + DateTime.FromOADate (Time) + " " );
    }
}
