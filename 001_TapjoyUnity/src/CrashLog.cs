/*
 * Persists across scene loads and initializes Unity crash reporting on Awake.
 */
using UnityEngine;
using UnityEngine.CrashLog;

public class CrashLog : MonoBehaviour {
		// Use this for initialization
		void Awake () {
				DontDestroyOnLoad (gameObject);
				CrashReporting.Init ("YOUR_CRASH_REPORTING_APP_ID", "","");
		}

}
