/// <summary>
/// The two football teams; None for a car not playing. Stored as an int in the player's
/// "FootballTeam" property.
/// </summary>
public enum FootballTeam
{
	None,
	Red,
	Blue,
}
