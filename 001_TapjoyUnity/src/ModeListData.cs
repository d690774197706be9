using UnityEngine;

/// <summary>
/// The game modes a player can choose, kept as the Resources asset "ModeListData".
/// </summary>
public class ModeListData : ScriptableObject
{
	public ModeData[] modes = new ModeData[0];

	public static ModeListData Get()
	{
		return Resources.Load<ModeListData>("ModeListData");
	}

	/// <summary>The mode at this place of the list, null past its end.</summary>
	public static ModeData GetDataAt(int index)
	{
		ModeData[] modes = Get().modes;
		return index >= 0 && index < modes.Length ? modes[index] : null;
	}
}
