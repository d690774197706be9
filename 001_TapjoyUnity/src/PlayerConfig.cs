/*
 * Fetches a player's ban status from the server and exposes it through static fields and
 * remaining-time strings. GetPlayerConfig creates a temporary GameObject to host the request
 * coroutine. The coroutine posts userID and bundle and parses the JSON reply. It then copies the
 * reply into the statics and stamps startTime with the local clock.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerConfigReply
{
	public bool banned;
	public string message;
    public string timeRemain;
}

public class PlayerConfig : MonoBehaviour {

    public static bool isBanned;
    public static string message;
    public static long timeRemaining;
    public static int banType;
    public static DateTime startTime;
	
	public static string timeLeft {
		get {
            // Reports the largest whole unit only, measured against InboxManager.ServerTime. For
            // example, 90,000,000 ms gives "1 day(s)" and 5,400,000 ms gives "1 hour(s)". Anything
            // under a second, or negative, gives an empty string.
            double ms = timeRemaining - InboxManager.ServerTime;

			int day = (int)TimeSpan.FromMilliseconds(ms).TotalDays;
            if (day > 0) return day + " day(s)";

			int hour = (int)TimeSpan.FromMilliseconds(ms).TotalHours;
            if (hour > 0) return hour + " hour(s)";

            int min = (int)TimeSpan.FromMilliseconds(ms).TotalMinutes;
            if (min > 0) return min + " min(s)";

            int sec = (int)TimeSpan.FromMilliseconds(ms).TotalSeconds;
            if (sec > 0) return sec + " sec(s)";
			
			return string.Empty;
		}
	}
	
	public static string timeLeftDetail {
		get {
            // Subtracts the local time elapsed since the reply. Minutes come from the fractional
            // hour. For example, 26.5 h gives "1 day(s)2 hour(s)30 min(s)" with no separators.
            double ms = timeRemaining - (DateTime.Now - startTime).TotalMilliseconds;			
            double totalHours= TimeSpan.FromMilliseconds(ms).TotalHours;

            double totalDays = totalHours / 24;
            double hours = (totalHours) % 24;
            double min = ((hours) * 60) % 60;

			string timeleft = string.Empty;

            if ((int)totalDays > 0) timeleft += (int)totalDays + " day(s)";
            if ((int)hours > 0) timeleft += (int)hours + " hour(s)";
            timeleft += (int)min + " min(s)";

			return timeleft;
		}
    }
	
	public static void GetPlayerConfig(string playerId)
	{
        GameObject obj = new GameObject("temp_GetPlayerConfig");
        PlayerConfig comp = obj.AddComponent<PlayerConfig>();
        comp.StartCoroutine(comp._GetPlayerConfig(playerId));
	}
	
	private IEnumerator _GetPlayerConfig(string playerId)
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", playerId);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_config.jsp", form);
		yield return www;
		// A failed request leaves every static unchanged.
		if (!string.IsNullOrEmpty(www.error))
			yield break;
		PlayerConfigReply reply = LitJson.JsonMapper.ToObject<PlayerConfigReply>(www.text);
		isBanned = reply.banned;
		message = reply.message;
		// If timeRemain does not parse, timeRemaining becomes 0.
		long.TryParse(reply.timeRemain, out timeRemaining);
		startTime = DateTime.Now;
	}
}
