// Crash reporting stand-in (UnityEngine.CrashLog, Unity's crash reporting plugin): Init keeps the app id it was given and counts the calls; nothing is sent.
namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static string appId;
		public static int initCount;

		public static void Init(string appId, string version, string id)
		{
			CrashReporting.appId = appId;
			initCount++;
		}
	}
}
