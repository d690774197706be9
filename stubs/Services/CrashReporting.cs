// Crash reporting stand-in (UnityEngine.CrashLog, Unity's crash reporting plugin): Init records nothing and sends nothing.
namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string appId, string version, string id)
		{
		}
	}
}
