/*
 * Records a tiger-hit action that carries nothing beyond the base fields, so its serialized size
 * equals the base size. Dump logs the base Time converted from an OLE Automation date.
 */
using System;
using UnityEngine;

public class TigerHitsV0 : ActionV0 {

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
    }

    public override int GetBytesSize()
    {
        var size = base.GetBytesSize();

        return size;
    }

    public override void Dump ()
    {
        Debug.Log( "TigerHitsV0 , Time = " + DateTime.FromOADate (Time) + " "  );
    }

}
