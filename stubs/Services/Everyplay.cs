// Everyplay stand-in (gameplay video recording): records nothing; it only remembers whether a recording was started and paused.
public static class Everyplay
{
	static bool recording;
	static bool paused;

	public static void StartRecording()
	{
		recording = true;
		paused = false;
	}

	public static void StopRecording()
	{
		recording = false;
		paused = false;
	}

	public static bool IsRecording()
	{
		return recording;
	}

	public static bool IsPaused()
	{
		return recording && paused;
	}

	public static void PauseRecording()
	{
		if (recording)
			paused = true;
	}

	public static void ResumeRecording()
	{
		paused = false;
	}
}
