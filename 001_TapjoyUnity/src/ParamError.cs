/// <summary>
/// What SceneParameters.ParamValue does when the level has no such parameter: stay quiet, or log an error.
/// </summary>
public enum ParamError
{
	None,
	DebugError,
}
