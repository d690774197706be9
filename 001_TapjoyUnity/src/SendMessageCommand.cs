/// <summary>
/// Command subclass that declares no members or overrides of its own.
/// </summary>
public class SendMessageCommand : Command
{
}
