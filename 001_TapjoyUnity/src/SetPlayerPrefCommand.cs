/// <summary>
/// Command subclass with no members; all behaviour comes from Command.
/// </summary>
public class SetPlayerPrefCommand : Command
{
}
