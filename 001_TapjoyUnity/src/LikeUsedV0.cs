/*
 * Records a like action with two strings, id and bundle, written after the base fields in that
 * order. Read restores them in the same order, and GetBytesSize adds both encoded sizes.
 */
using System;
using UnityEngine;

public class LikeUsedV0 : ActionV0 {

    //====================
    // PUBLIC VARIABLES
    //====================

    public string id = string.Empty;

    public string bundle = string.Empty;

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
        writer.Write( id );
        writer.Write( bundle );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
        id = reader.ReadString();
        bundle = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        return base.GetBytesSize() + GetStringBytesSize( id ) + GetStringBytesSize( bundle );
    }

    public override void Dump ()
    {
        Debug.Log( "Like Used , Time = " + DateTime.FromOADate (Time) + "  id == " + id +  " bundle == " + bundle);
    }

}
