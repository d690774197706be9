/// <summary>
/// Volumes and the director's time scale shared by the scenes.
/// </summary>
public class Settings
{
	public static float MusicVolume = 0.5f;
	public static float SFXVolume = 0.5f;
	public static float VoiceVolume = 0.5f;
	public static float DirectorTimeScale = 1f;
}
