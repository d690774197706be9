// AdColony stand-in (AdColony video ads): configuring does nothing, no ad is fetched or shown, nothing is contacted.
public static class AdColony
{
	public static void SetCustomID(string customId)
	{
	}

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
	}
}
