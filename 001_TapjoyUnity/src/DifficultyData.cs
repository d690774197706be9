/// <summary>
/// One difficulty of DifficultyListData: its name and the name shown.
/// </summary>
[System.Serializable]
public class DifficultyData
{
	public string name;
	public string readableName;
}
