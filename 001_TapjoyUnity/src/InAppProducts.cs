/// <summary>
/// The in-app products of the game, by their store ids.
/// </summary>
public static class InAppProducts
{
	public const string clubInApp = "drift_club";
	public const string SoccerArenaInApp = "soccer_arena";
	public const string premiumEventInApp = "premium_event";
	public const string goldEventInApp = "gold_event";
	public const string platinumEventInApp = "platinum_event";
}
