/// <summary>
/// Defines an action record with no fields of its own; Write and Read only call the ActionV0
/// versions.
/// </summary>
public class SnowManBurstedV2 : ActionV0 {

    //====================
    // PUBLIC METHODS
    //====================

    public override void Write( System.IO.BinaryWriter writer ) {
        base.Write( writer );
    }


    public override void Read( System.IO.BinaryReader reader ) {
        base.Read( reader );
    }

}
