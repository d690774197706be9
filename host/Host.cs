// The start: plays the engine's part. It registers the views, creates the boot objects with the
// game's managers, loads the first scene and runs frames; lines on standard input stand for the
// player's input.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	public static void Boot()
	{
		GameServer.Start(ConfigFile.SERVER_URL);
		Levels.Register();
		Prefabs.Register();
		var boot = new GameObject("_Boot");
		boot.AddComponent<NetworkChecker>();
		boot.AddComponent<AudioSource>();
		boot.AddComponent<Manager>();
		boot.AddComponent<GuiManager>();
		boot.AddComponent<NetworkLobby>();
		boot.AddComponent<InboxManager>();
		boot.AddComponent<ChatManager>();
		boot.AddComponent<RamadanManager>();
		new GameObject("DownloadManager").AddComponent<DownloadManager>();
		Object.DontDestroyOnLoad(boot);
		var services = new GameObject("_Services");
		services.AddComponent<AdManager>();
		services.AddComponent<InitializeAdColony>();
		services.AddComponent<TapjoyUnity.Internal.TapjoyUnityInit>();
		services.AddComponent<RecorderControl>();
		services.AddComponent<MoreGames>();
		Object.DontDestroyOnLoad(services);
		new GameObject("CrashLog").AddComponent<CrashLog>();
		// The boot scene's requests are answered before the garage loads: the sign-in (a frame for
		// the request, one for the reply), which the heartbeat and the game data's upload wait for,
		// and the event schedule that follows the Ramadan flag.
		EngineLoop.Frame();
		EngineLoop.Frame();
		boot.AddComponent<PlayerHeartbeat>();
		boot.AddComponent<ValidateScores>();
		EngineLoop.Frame();
		Application.LoadLevel(NetworkChecker.sceneToLoad);
		EngineLoop.Frame();
	}

	/// <summary>Carries out one line of input; false when the game should end.</summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "load":
				Application.LoadLevel(line.Trim().Substring(4).Trim());
				EngineLoop.Frame();
				break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.Press(key);
				EngineLoop.Frame();
				Input.Release(key);
				EngineLoop.Frame();
				break;
			case "click":
				var clicked = Target(line.Trim().Substring(5).Trim());
				if (clicked == null) break;
				UICamera.selectedObject = clicked;
				clicked.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				clicked.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				clicked.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "type":
				var typed = Target(arg);
				var input = typed == null ? null : typed.GetComponent<UIInput>();
				if (input == null) { Console.WriteLine("no input " + arg); break; }
				input.text = rest ?? string.Empty;
				typed.SendMessage("OnSubmit", input.text, SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "send":
				var receiver = Target(arg);
				if (receiver == null || rest == null) break;
				string[] message = rest.Split(new[] { ' ' }, 2);
				receiver.SendMessage(message[0], message.Length > 1 ? Argument(message[1]) : null, SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "labels":
				foreach (var label in Object.FindObjectsOfType<UILabel>())
					Console.WriteLine(PathOf(label.transform) + ": " + label.text);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	// An object by name or path, as `labels` prints paths (names may hold slashes).
	static GameObject Target(string name)
	{
		var go = GameObject.Find(name) ?? Object.FindObjectsOfType<Transform>()
			.Select(t => t.gameObject).FirstOrDefault(g => PathOf(g.transform) == name || PathOf(g.transform).EndsWith("/" + name));
		if (go == null) Console.WriteLine("no object " + name);
		return go;
	}

	// An engine message's argument: the collider of a named object, the object itself, else the text.
	static object Argument(string text)
	{
		var go = GameObject.Find(text);
		if (go == null) return text;
		return (object)go.GetComponent<Collider>() ?? go;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	public static int Main()
	{
		Boot();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && Execute(line)) { }
		PlayerPrefs.Save();
		return 0;
	}
}
