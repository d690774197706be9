/// <summary>
/// One mode of ModeListData: its name, the name shown, and the game logic it runs in a level
/// ("free", "time", ...; SetGameMode reads it as "gameLogicType").
/// </summary>
[System.Serializable]
public class ModeData
{
	public string name;
	public string readableName;
	public string logicType;
}
