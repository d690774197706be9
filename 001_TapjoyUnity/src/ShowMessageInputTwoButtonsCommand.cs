/// <summary>
/// Command subclass that adds nothing to the Command base class.
/// </summary>
public class ShowMessageInputTwoButtonsCommand : Command
{
}
