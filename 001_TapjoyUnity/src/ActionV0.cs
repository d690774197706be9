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

    /// <summary>
    /// Bytes that BinaryWriter puts out for a string: its 7-bit encoded length, then its UTF-8 bytes.
    /// </summary>
    protected static int GetStringBytesSize(string value)
    {
        int count = System.Text.Encoding.UTF8.GetByteCount(value);
        int prefix = 1;
        for (int n = count >> 7; n != 0; n >>= 7)
            prefix++;
        return prefix + count;
    }

    public virtual void Dump(){
        // Time is treated as an OLE Automation date.
        Debug.Log("Time = " + System.DateTime.FromOADate(Time));
    }
}
