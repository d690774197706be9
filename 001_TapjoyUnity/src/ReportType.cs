/// <summary>
/// What a report to the game server is about; sent as its integer value.
/// </summary>
public enum ReportType
{
	Chat
}
