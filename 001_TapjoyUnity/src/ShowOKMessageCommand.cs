/// <summary>
/// Empty Command subclass; all behaviour is inherited from Command.
/// </summary>
public class ShowOKMessageCommand : Command
{
}
