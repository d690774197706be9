/*
 * Holds a finish record with a count, then all positions, then all velocities, written after the
 * base fields. Read mirrors that order exactly, and GetBytesSize adds the same bytes Write emits.
 */
using System;
using UnityEngine;

public class DuneFinishV1 : ActionV0 {


    //====================
    // PUBLIC VARIABLES
    //====================

    public Vector3[] recordPos;

    public Vector3[] recordVel;

    /// <summary>
    /// Controls how many entries of each array are written. As an Int16 it cannot exceed 32767, and
    /// both arrays must be at least this long when Write runs.
    /// </summary>
    public short recordCount;

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );

        writer.Write(recordCount);

        for (var i = 0; i < recordCount; ++i)
        {
            writer.Write (recordPos[i].x);
            writer.Write (recordPos[i].y);
            writer.Write (recordPos[i].z);
        }

        // Velocities follow the whole position block instead of being interleaved with it; Read
        // expects exactly this order.
        for (var i = 0; i < recordCount; ++i)
        {
            writer.Write (recordVel[i].x);
            writer.Write (recordVel[i].y);
            writer.Write (recordVel[i].z);
        }
    }


   
    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );

        // A negative count read here makes the following array allocations throw.
        recordCount=reader.ReadInt16();

        recordPos=new Vector3[recordCount];
        recordVel=new Vector3[recordCount];

        for (var i=0;i<recordCount;++i)
        {
            recordPos[i].x=reader.ReadSingle ();
            recordPos[i].y=reader.ReadSingle ();
            recordPos[i].z=reader.ReadSingle ();
        }

        for (var i=0;i<recordCount;++i)
        {
            recordVel[i].x=reader.ReadSingle ();
            recordVel[i].y=reader.ReadSingle ();
            recordVel[i].z=reader.ReadSingle ();
        }
    }


    public override int GetBytesSize()
    {
        // The count adds 2 bytes, and each entry adds 24 bytes (six 4-byte floats). With 3 entries
        // this gives base + 2 + 72.
        return base.GetBytesSize() + 2 + 24 * recordCount;
    }

    public override void Dump ()
    {
        Debug.Log( "Dune Finish , Time = " + DateTime.FromOADate (Time) + " "  );
    }
}
