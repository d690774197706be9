/// <summary>
/// ProgressButton subclass with no members of its own.
/// </summary>
public class SmokeButton : ProgressButton
{

}
