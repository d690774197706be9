/// <summary>
/// Defines an action record with no extra payload; its serialization only calls the ActionV0
/// implementations.
/// </summary>
public class HatsOffV1 : ActionV0 {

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
