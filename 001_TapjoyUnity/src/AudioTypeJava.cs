/// <summary>
/// Which volume setting an audio source follows.
/// </summary>
public enum AudioTypeJava
{
	Music,
	SFX,
	Voice,
}
