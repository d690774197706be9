/// <summary>
/// Command subclass declaring no members beyond the Command base.
/// </summary>
public class ShowOk_Cancel_MessageCommand : Command
{
}
