/// <summary>
/// Command subclass declaring nothing beyond what it inherits from Command.
/// </summary>
public class ShowMessageCommand : Command
{
}
