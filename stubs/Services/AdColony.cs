// AdColony stand-in (AdColony video ads): configuring only keeps what it was given; no ad is fetched or shown, nothing is contacted.
public static class AdColony
{
	public static string customId;
	public static string appVersion;
	public static string appId;
	public static string[] zoneIds;

	public static void SetCustomID(string customId)
	{
		AdColony.customId = customId;
	}

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		AdColony.appVersion = appVersion;
		AdColony.appId = appId;
		AdColony.zoneIds = zoneIds;
	}
}
