using UnityEngine;

/// <summary>
/// The prefab builders: the plainest form of each prefab that a job loads through Resources, made
/// of the objects, components and fields that the game's code looks up in it. Registered with the
/// engine when the game boots.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		EngineLoop.RegisterPrefab("Messages/PleaseWait", () => Message("PleaseWait", "Please wait..."));
		EngineLoop.RegisterPrefab("Messages/Quit", Quit);
		EngineLoop.RegisterPrefab("Messages/EnterPassword", () => InputMessage("EnterPassword", "Enter the password", "OnPasswordSubmit", "OnPasswordCancel"));
		EngineLoop.RegisterPrefab("Messages/WrongPassword", () => ClosingMessage("WrongPassword", "Wrong password"));
		EngineLoop.RegisterPrefab("PrivacyPolicy", PrivacyPolicy);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A button that sends reply to the dialog's caller, and closes the dialog when closes is set.
	public static GameObject Button(GameObject parent, string name, string reply, bool closes)
	{
		GameObject button = Child(parent, name);
		button.AddComponent<BoxCollider>();
		Label(button, "Label", name);
		if (reply != null)
			button.AddComponent<UIButtonMessageParam>().functionName = reply;
		if (closes)
			button.AddComponent<PopGuiButton>();
		return button;
	}

	static GameObject Message(string name, string text)
	{
		GameObject go = new GameObject(name);
		Label(go, "Label", text);
		return go;
	}

	static GameObject ClosingMessage(string name, string text)
	{
		GameObject go = Message(name, text);
		Button(go, "OK", null, true);
		return go;
	}

	// The OK button submits the input, whose text goes to the caller's ok reply.
	static GameObject InputMessage(string name, string text, string ok, string cancel)
	{
		GameObject go = Message(name, text);
		UIInput input = Child(go, "Input").AddComponent<UIInput>();
		input.functionName = ok;
		GameObject button = Button(go, "OK", null, false);
		UIButtonMessageParam submit = button.AddComponent<UIButtonMessageParam>();
		submit.target = input.gameObject;
		submit.functionName = "Submit";
		button.AddComponent<PopGuiButton>();
		Button(go, "Cancel", cancel, true);
		return go;
	}

	// Asks before quitting, with a "don't ask again" box that OK saves.
	static GameObject Quit()
	{
		GameObject go = Message("Quit", "Do you want to quit?");
		GameObject box = Child(go, "DontAskAgain");
		box.AddComponent<BoxCollider>();
		UICheckbox checkbox = box.AddComponent<UICheckbox>();
		checkbox.functionName = "OnCheckBoxClicked";
		box.AddComponent<DontAskAgain>().key = "exitpopup";
		GameObject ok = Button(go, "OK", null, false);
		ok.AddComponent<SaveDontAskAgainValue>();
		UIButtonMessageParam save = ok.AddComponent<UIButtonMessageParam>();
		save.target = ok;
		save.functionName = "Save";
		ok.AddComponent<UIButtonMessageParam>().functionName = "OnQuitOK";
		Button(go, "Cancel", "OnQuitCancel", false);
		return go;
	}

	static GameObject PrivacyPolicy()
	{
		GameObject go = Message("PrivacyPolicy", "Privacy policy");
		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}
}
