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
		GameObject scene = new GameObject("_Inst_GarageScene");
		GameObject camera = Prefabs.Child(scene, "Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		scene.AddComponent<CameraRotate>().cameraObject = camera;
		Prefabs.Button(scene, "Exit", null, false).AddComponent<PopGuiButton>();
		Prefabs.Button(scene, "PrivacyPolicyButton", null, false).AddComponent<PrivacyPolicyButton>();
	}
}
