/*
 * Holds a finish record: an Int16 count, then all position vectors, then all velocity vectors,
 * each written as three floats. Read allocates both arrays from the count and fills them in that
 * order.
 */
using System;
using UnityEngine;

public class Race2FinishV1 : ActionV0 {

    //====================
    // PUBLIC VARIABLES
    //====================

    public Vector3[] recordPos;

    public Vector3[] recordVel;

    /// <summary>
    /// Limits how many elements of each array are written, so both arrays must hold at least this
    /// many entries before Write.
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

        // The velocity block starts only after every position has been written; Read depends on
        // this layout.
        for (var i = 0; i < recordCount; ++i)
        {
            writer.Write (recordVel[i].x);
            writer.Write (recordVel[i].y);
            writer.Write (recordVel[i].z);
        }
    }


    
    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );

        // A negative value here causes the array allocation to throw.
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
        // This is 2 bytes for the count plus 24 per entry (two vectors × three 4-byte floats). For
        // example, 5 entries add 122 bytes.
        return base.GetBytesSize() + 2 + 24 * recordCount;
    }

    public override void Dump ()
    {
        Debug.Log( "Race 2 Finish , Time = " + DateTime.FromOADate (Time) + " "  );
    }
}
