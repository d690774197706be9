/// <summary>
/// An input field of the game's screens; it types and submits as an NGUI input does.
/// </summary>
public class UIInputDynamic : UIInput
{
}
