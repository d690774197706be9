using UnityEngine;

/// <summary>
/// The level builders: the plainest form of each scene that a job loads, made of the objects that
/// the game's code looks up in it. Registered with the engine when the game boots.
/// </summary>
public static class Levels
{
	public static void Register()
	{
		EngineLoop.RegisterLevel(NetworkChecker.sceneToLoad, Garage);
	}

	static void Garage()
	{
		new GameObject("_Inst_GarageScene");
	}
}
