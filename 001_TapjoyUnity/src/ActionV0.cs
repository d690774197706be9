using UnityEngine;
using System.IO;

public class ActionV0{

    public double Time;

    /// <summary>
    /// Writes 8 bytes, matching GetBytesSize; subclasses must keep Write, Read and size in step.
    /// </summary>
    public virtual void Write(BinaryWriter writer)
    {
        writer.Write(Time);
    }

    public virtual void Read(BinaryReader reader)
    {
        Time = reader.ReadDouble();
    }

    public virtual int GetBytesSize()
    {
        return 8;
    }

    public virtual void Dump(){
        // Time is treated as an OLE Automation date.
        Debug.Log("Time = " + System.DateTime.FromOADate(Time));
    }
}
