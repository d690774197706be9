// Replay recorder stand-in (EZReplayManager): records the state asked for (recording, playing, files named); nothing is captured, played back or written.
public static class EZReplayManager
{
	public enum Mode { IDLE }

	public static Mode mode = Mode.IDLE;
	public static bool recording, playing;
	public static int playFromFrame;
	public static string savedFile, loadedFile;

	public static void record() { recording = true; playing = false; }
	public static void stop() { recording = false; playing = false; }
	public static void switchModeTo(Mode newMode) { mode = newMode; if (newMode == Mode.IDLE) recording = playing = false; }
	public static void play(int frame, bool playImmediately, bool backwards, bool exitOnFinished) { recording = false; playing = true; playFromFrame = frame; }
	public static void saveToFile(string filename) { savedFile = filename; }
	public static void loadFromFile(string filename) { loadedFile = filename; }
}
