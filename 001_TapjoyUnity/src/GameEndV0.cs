using System;
using UnityEngine;

/// <summary>
/// The result of a game: its type, the player's place among playerCount players and the time played.
/// </summary>
public class GameEndV0 : ActionV0 {

    //====================
    // PUBLIC VARIABLES
    //====================

    public byte gameType;

    public short rank;

    public short playerCount;

    public float totalTime;

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
        writer.Write( gameType );
        writer.Write( rank );
        writer.Write( playerCount );
        writer.Write( totalTime );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
        gameType = reader.ReadByte();
        rank = reader.ReadInt16();
        playerCount = reader.ReadInt16();
        totalTime = reader.ReadSingle();
    }

    public override int GetBytesSize()
    {
        return base.GetBytesSize() + 1 + 2 + 2 + 4;
    }

    public override void Dump ()
    {
        Debug.Log( "Game End , Time = " + DateTime.FromOADate (Time) + " type " + gameType + " rank " + rank + "/" + playerCount + " in " + totalTime + " s" );
    }
}
