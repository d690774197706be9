/// <summary>
/// Empty Command subclass; it adds no fields, methods or overrides.
/// </summary>
public class ShowMessageInputOneButtonCommand : Command
{
}
