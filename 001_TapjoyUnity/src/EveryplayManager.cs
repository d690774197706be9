using UnityEngine;

/// <summary>
/// The game's gameplay recording through Everyplay: the record button (OnClick) starts or stops a
/// recording when recording is on for the kind of game played (solo or online); StopRecord ends
/// one at the end of a game or of photo mode.
/// </summary>
public class EveryplayManager : MonoBehaviour
{
	public static EveryplayManager Instance;

	public static bool EnableEveryplay = true;
	public static bool EnableInSolo = true;
	public static bool EnableInMultiplayer = true;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void OnClick()
	{
		if (Everyplay.IsRecording())
		{
			StopRecord();
			return;
		}
		bool allowed = PhotonNetwork.connected ? EnableInMultiplayer : EnableInSolo;
		if (EnableEveryplay && allowed)
			Everyplay.StartRecording();
	}

	public static void StopRecord()
	{
		if (Everyplay.IsRecording())
			Everyplay.StopRecording();
	}
}
