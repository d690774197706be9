/// <summary>
/// Command subclass with an empty body, relying entirely on Command.
/// </summary>
public class ShowMessageInputOneButtonCommand2 : Command
{
}
