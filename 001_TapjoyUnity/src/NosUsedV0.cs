/*
 * Records a nos-use action with no payload beyond the base; Dump logs the base Time converted from
 * an OLE Automation date.
 */
using System;
using UnityEngine;

public class NosUsedV0 : ActionV0 {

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
        Debug.Log( "Nos Used , Time = " + DateTime.FromOADate (Time) + " " );
    }
}
