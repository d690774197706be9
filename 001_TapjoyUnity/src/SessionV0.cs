using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One play session: its mode, difficulty and area, when it ended and whether the player left it,
/// followed by the actions recorded during it, each written as its type name and its own bytes.
/// </summary>
public class SessionV0 : ActionV0 {

    // 3 is the online mode, the game type GoToFirstScene passes to GameData.EndGame.
    public enum GameMode : byte
    {
        Free,
        TimeTrial,
        Path,
        Multiplayer,
    }

    public enum GameDifficulty : byte
    {
        None,
        Easy,
        Medium,
        Hard,
    }

    //====================
    // PUBLIC VARIABLES
    //====================

    public GameMode mode;

    public GameDifficulty difficulty;

    public string area = string.Empty;

    public double finishTime;

    public bool closedByUser;

    public List<ActionV0> actions = new List<ActionV0>();

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
        writer.Write( (byte)mode );
        writer.Write( (byte)difficulty );
        writer.Write( area );
        writer.Write( finishTime );
        writer.Write( closedByUser );
        writer.Write( actions.Count );
        foreach (ActionV0 action in actions)
        {
            writer.Write( action.GetType().Name );
            action.Write( writer );
        }
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
        mode = (GameMode)reader.ReadByte();
        difficulty = (GameDifficulty)reader.ReadByte();
        area = reader.ReadString();
        finishTime = reader.ReadDouble();
        closedByUser = reader.ReadBoolean();
        int count = reader.ReadInt32();
        actions = new List<ActionV0>(count);
        for (int i = 0; i < count; i++)
        {
            // The type name picks the record class; an unknown name can't be read past, so it throws.
            string typeName = reader.ReadString();
            Type type = Type.GetType( typeName );
            if (type == null || !typeof(ActionV0).IsAssignableFrom( type ))
                throw new System.IO.InvalidDataException( "Unknown action " + typeName );
            ActionV0 action = (ActionV0)Activator.CreateInstance( type );
            action.Read( reader );
            actions.Add( action );
        }
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize() + 1 + 1 + GetStringBytesSize( area ) + 8 + 1 + 4;
        foreach (ActionV0 action in actions)
            size += GetStringBytesSize( action.GetType().Name ) + action.GetBytesSize();
        return size;
    }

    public override void Dump ()
    {
        Debug.Log( "Session " + mode + " " + difficulty + " in " + area + ", Time = " + DateTime.FromOADate (Time) + " - " + DateTime.FromOADate (finishTime) + (closedByUser ? " (left)" : string.Empty) + ", " + actions.Count + " actions" );
        foreach (ActionV0 action in actions)
            action.Dump();
    }
}
