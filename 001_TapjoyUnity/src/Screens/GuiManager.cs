using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of GUI screens and dialogs. A screen comes from its prefab in Resources and is named
/// after it; a screen pushed with dependsOn goes when the screen it depends on goes. Dialogs are
/// the "Messages/..." prefabs: their buttons send their replies to the caller's GameObject.
/// </summary>
public class GuiManager : MonoBehaviour
{
	static List<GameObject> guis = new List<GameObject>();
	static List<string> parents = new List<string>();
	static List<GameObject> progresses = new List<GameObject>();

	public static GameObject SetGui(string name, string dependsOn)
	{
		ClearGui();
		return PushGui(name, dependsOn);
	}

	public static GameObject PushGui(string name, string dependsOn)
	{
		GameObject prefab = Resources.Load(name, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("can not find gui : " + name + " in resources folder");
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = name;
		return PushGui(go, dependsOn);
	}

	public static GameObject PushGui(GameObject go, string dependsOn = "")
	{
		Clean();
		if (go != null && !guis.Contains(go))
		{
			guis.Add(go);
			parents.Add(dependsOn);
		}
		return go;
	}

	public static void Pop()
	{
		Clean();
		if (guis.Count > 0)
			Remove(guis.Count - 1);
	}

	static void Remove(int index)
	{
		GameObject go = guis[index];
		guis.RemoveAt(index);
		parents.RemoveAt(index);
		for (int i = guis.Count - 1; i >= 0; --i)
			if (i < guis.Count && parents[i] == go.name)
				Remove(i);
		progresses.Remove(go);
		DestroyImmediate(go);
	}

	public static void ClearGui()
	{
		Clean();
		while (guis.Count > 0)
			Remove(guis.Count - 1);
	}

	// Screens destroyed with their level leave the stack.
	static void Clean()
	{
		for (int i = guis.Count - 1; i >= 0; --i)
			if (guis[i] == null)
			{
				guis.RemoveAt(i);
				parents.RemoveAt(i);
			}
		progresses.RemoveAll(p => p == null);
	}

	/// <summary>
	/// Back: closes the top screen, else undoes the last menu command.
	/// </summary>
	public static void OnEscape()
	{
		Clean();
		if (guis.Count > 0)
		{
			Pop();
			return;
		}
		if (Manager.Instance == null)
			return;
		PopLastCommand back = Manager.Instance.GetComponent<PopLastCommand>();
		if (back == null)
			back = Manager.Instance.gameObject.AddComponent<PopLastCommand>();
		back.Do();
	}

	public static void DestroyLastProgress()
	{
		Clean();
		if (progresses.Count > 0)
			Remove(guis.IndexOf(progresses[progresses.Count - 1]));
	}

	/// <summary>
	/// Opens the dialog "Messages/name"; its buttons reply to the caller, and its label shows its
	/// text with the arguments filled in.
	/// </summary>
	static GameObject ShowMessage(string name, GameObject caller, params string[] args)
	{
		GameObject go = PushGui("Messages/" + name, string.Empty);
		if (go == null)
			return null;
		UILabel label = utiles.findChildByName<UILabel>(go, "Label");
		if (label != null && args.Length > 0)
			label.text = string.Format(label.text, args);
		foreach (UIButtonMessageParam button in go.GetComponentsInChildren<UIButtonMessageParam>(true))
			if (button.target == null)
				button.target = caller;
		foreach (UIInput input in go.GetComponentsInChildren<UIInput>(true))
			if (input.eventReceiver == null)
				input.eventReceiver = caller;
		return go;
	}

	static GameObject ShowProgress(string name, GameObject caller)
	{
		GameObject go = ShowMessage(name, caller);
		if (go != null)
			progresses.Add(go);
		return go;
	}

	public static GameObject ShowPleaseWait(GameObject caller)
	{
		return ShowProgress("PleaseWait", caller);
	}

	public static GameObject ShowQuitMessage(GameObject caller)
	{
		return ShowMessage("Quit", caller);
	}

	public static GameObject ShowEnterPasswordMessage(GameObject caller)
	{
		return ShowMessage("EnterPassword", caller);
	}

	public static GameObject ShowWrongPasswordMessage()
	{
		return ShowMessage("WrongPassword", null);
	}
}
