/// <summary>
/// Command subclass with no overrides or fields of its own.
/// </summary>
public class ShowMessageTwoButtonsCommand : Command
{
}
