/*
 * Configures AdColony at start with the app and zone IDs from ConfigFile. It logs an error instead
 * if either ID is empty, and stores itself in Instance.
 */
using UnityEngine;

public class InitializeAdColony : MonoBehaviour
{
	public static InitializeAdColony Instance = null;
	
	public static string AppId{
		get{ return ConfigFile.AdColonyAppId; }
	}
	
	public static string ZoneId{
		get{ return ConfigFile.AdColonyZoneId; }
	}
	
	private void Start()
	{
		Instance = this;
		
		if(!string.IsNullOrEmpty(AppId) && !string.IsNullOrEmpty(ZoneId))
		{	
			Debug.Log("Configuring AdColony with AppId : " + AppId + " and zoneId : "+ ZoneId);
			// Colons in the user ID are replaced with underscores before it is set as the custom
			// ID.
			AdColony.SetCustomID(ConfigFile.UserId.Replace(":", "_"));
			AdColony.Configure(
				"1.0",                // Arbitrary app version
				AppId, 				  // AdColony App ID
				new string[]{ZoneId}  // Zone ID(s)
			);
		}
		else
		{
			Debug.LogError("Adcolony appid or zone id empty");
		}
	}
}
