using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boot object of the menus: holds the command pools and the stack of done commands that back
/// undoes, the loading overlay, and asks before the game quits.
/// </summary>
public class Manager : MonoBehaviour
{
	public static Manager Instance;

	// A release build logs less.
	public bool Release = true;
	public string[] poolNames = { "MainMenuView" };
	public AudioClip clickSound;

	List<Command> stackCommands = new List<Command>();
	List<string> stackScenes = new List<string>();
	List<Command> history = new List<Command>();
	List<string> loadingReasons = new List<string>();
	GameObject loading;

	void Awake()
	{
		Instance = this;
		foreach (string poolName in poolNames)
		{
			if (GetPool(poolName) != null)
				continue;
			GameObject go = new GameObject(poolName);
			go.transform.parent = transform;
			go.AddComponent<CommandsPool>().poolName = poolName;
		}
	}

	public CommandsPool GetPool(string poolName)
	{
		foreach (CommandsPool pool in GetComponentsInChildren<CommandsPool>(true))
			if (pool.poolName == poolName)
				return pool;
		return null;
	}

	/// <summary>
	/// Ends every command of the pool: undone when undo is set, else stopped.
	/// </summary>
	public void ClearPool(string poolName, bool undo)
	{
		CommandsPool pool = GetPool(poolName);
		if (pool == null)
			return;
		if (undo)
			foreach (Command c in pool.commands.ToArray())
				c.UnDo();
		pool.Clear();
	}

	public void PushCommand(Command command)
	{
		RemoveDead();
		if (stackCommands.Contains(command))
			return;
		stackCommands.Add(command);
		stackScenes.Add(Application.loadedLevelName);
	}

	public void RemoveCommand(Command command)
	{
		int i = stackCommands.IndexOf(command);
		if (i < 0)
			return;
		stackCommands.RemoveAt(i);
		stackScenes.RemoveAt(i);
	}

	void RemoveDead()
	{
		for (int i = stackCommands.Count - 1; i >= 0; --i)
			if (stackCommands[i] == null)
			{
				stackCommands.RemoveAt(i);
				stackScenes.RemoveAt(i);
			}
	}

	public int GetStackCommandsCount()
	{
		RemoveDead();
		return stackCommands.Count;
	}

	public Command PopLastCommand()
	{
		RemoveDead();
		if (stackCommands.Count == 0)
			return null;
		Command last = stackCommands[stackCommands.Count - 1];
		RemoveCommand(last);
		return last;
	}

	public void AddCommandToHistory(Command command)
	{
		history.Add(command);
	}

	/// <summary>
	/// Forgets the commands done from the first one done in that scene on.
	/// </summary>
	public void RemoveAllCommandsAfterScene(string sceneName)
	{
		int first = stackScenes.IndexOf(sceneName);
		if (first < 0)
			return;
		stackCommands.RemoveRange(first, stackCommands.Count - first);
		stackScenes.RemoveRange(first, stackScenes.Count - first);
	}

	/// <summary>
	/// Quits at once when the player ticked "don't ask again" on the exit popup, else asks.
	/// </summary>
	public void AskForQuit()
	{
		bool dontAsk;
		if (DontAskAgain.DontAskAgainList.TryGetValue("exitpopup", out dontAsk) && dontAsk)
			Application.Quit();
		else
			GuiManager.ShowQuitMessage(gameObject);
	}

	void OnQuitOK()
	{
		Application.Quit();
	}

	void OnQuitCancel()
	{
		GuiManager.Pop();
	}

	public static void PlayOneShotSound(AudioClip clip)
	{
		if (clip != null && Instance != null && Instance.audio != null)
			Instance.audio.PlayOneShot(clip, Settings.SFXVolume);
	}

	/// <summary>
	/// Shows the loading overlay until every reason it was shown for is hidden again.
	/// </summary>
	public void ShowLoading(string reason, bool a = true, bool b = true, bool c = true)
	{
		loadingReasons.Add(reason);
		if (loading == null)
			loading = GuiManager.ShowPleaseWait(gameObject);
	}

	public void HideLoading(string reason)
	{
		loadingReasons.Remove(reason);
		if (loadingReasons.Count == 0 && loading != null)
		{
			Destroy(loading);
			loading = null;
		}
	}
}
