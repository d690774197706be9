using System;

/// <summary>
/// Server addresses and account state. Every URL is a path on the one server named by the
/// GAME_SERVER_URL environment variable (a loopback address by default).
/// </summary>
public class ConfigFile
{
	private static string serverSetting = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	// Callers append a page name directly, so each URL ends with a slash.
	public static string SERVER_URL = (string.IsNullOrEmpty(serverSetting) ? "http://127.0.0.1:8085/" : serverSetting).TrimEnd('/') + "/";
	public static string InformationServer = SERVER_URL + "info/";
	public static string InAppVerificationServer = SERVER_URL + "inapp/";
	public static string REVIEW_SERVER_URL = SERVER_URL + "DubaiDriftReview/";

	// Set once the player has signed in.
	public static string UserId = string.Empty;
	public static string UserToken = string.Empty;

	public static string defaultFlag = "ae";
	public static bool underDebugging = false;
	public static bool IOSUnderReview = false;
	// AdColony's ids come from the ADCOLONY_APP_ID and ADCOLONY_ZONE_ID settings (none by default).
	public static string AdColonyAppId = Environment.GetEnvironmentVariable("ADCOLONY_APP_ID") ?? string.Empty;
	public static string AdColonyZoneId = Environment.GetEnvironmentVariable("ADCOLONY_ZONE_ID") ?? string.Empty;
}
