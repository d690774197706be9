using UnityEngine;

/// <summary>
/// The difficulties a player can choose, kept as the Resources asset "DifficultyListData".
/// </summary>
public class DifficultyListData : ScriptableObject
{
	public DifficultyData[] difficulties = new DifficultyData[0];

	public static DifficultyListData Get()
	{
		return Resources.Load<DifficultyListData>("DifficultyListData");
	}

	/// <summary>The difficulty at this place of the list, null past its end.</summary>
	public static DifficultyData GetDataAt(int index)
	{
		DifficultyData[] difficulties = Get().difficulties;
		return index >= 0 && index < difficulties.Length ? difficulties[index] : null;
	}
}
