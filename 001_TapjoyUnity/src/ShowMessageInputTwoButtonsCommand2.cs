/// <summary>
/// Declares an empty Command subclass with no members of its own.
/// </summary>
public class ShowMessageInputTwoButtonsCommand2 : Command
{
}
