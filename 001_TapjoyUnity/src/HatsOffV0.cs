/// <summary>
/// Defines an action record with no fields beyond the base; Write and Read only delegate to
/// ActionV0.
/// </summary>
public class HatsOffV0 : ActionV0 {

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
