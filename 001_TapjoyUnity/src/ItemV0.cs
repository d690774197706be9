/*
 * Records one supply item event: whether it appeared or was collected, its item number and its
 * world position, written after the base action's fields and read back in the same order.
 */
using System;
using UnityEngine;

/// <summary>
/// A supply item appearing (collected false) or picked up by the player (collected true) at a position.
/// </summary>
public class ItemV0 : ActionV0 {

    //====================
    // PUBLIC VARIABLES
    //====================

    public bool collected;

    public int item;

    public Vector3 position;

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        // Read must consume these fields in exactly this order, or every later field shifts.
        base.Write( writer );
        writer.Write( collected );
        writer.Write( item );
        writer.Write( position.x );
        writer.Write( position.y );
        writer.Write( position.z );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
        collected = reader.ReadBoolean();
        item = reader.ReadInt32();
        position.x = reader.ReadSingle();
        position.y = reader.ReadSingle();
        position.z = reader.ReadSingle();
    }

    public override int GetBytesSize()
    {
        // BinaryWriter writes the bool as 1 byte, the int as 4 bytes and each of the three floats
        // as 4 bytes, so 1 + 4 + 12 = 17 bytes.
        return base.GetBytesSize() + 1 + 4 + 12;
    }

    public override void Dump ()
    {
        // Time is converted as an OLE Automation date.
        Debug.Log( (collected ? "Item Collected" : "Item Spawned") + " , Time = " + DateTime.FromOADate (Time) + " item " + item + " at " + position );
    }
}
