using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of done commands (the screens of one menu), in the order they were done. A command
/// that replaces the last one stops it and keeps it, so undoing the new one does the old one again.
/// </summary>
public class CommandsPool : MonoBehaviour
{
	public string poolName;
	public List<Command> commands = new List<Command>();
	List<Command> replaced = new List<Command>();
	Command toRedo;

	public Manager manager { get { return GetComponentInParent<Manager>(); } }

	public void ProcessDo(Command command)
	{
		Command kept = command.transform.parent != null && command.transform.parent.GetComponent<CommandsRoot>() != null ? command : command.Clone();
		if (commands.Contains(kept))
			return;
		CreatePrefabCommand created = kept as CreatePrefabCommand;
		CreatePrefabCommand parent = created == null ? null : Find(command.addToPoolProperty.dependsOn);
		if (parent != null)
		{
			created.dependsOn.Add(parent);
			parent.dependingMe.Add(created);
		}
		if (command.addToPoolProperty.addType == AddToPoolProperty.AddType.ReplaceLast && commands.Count > 0)
		{
			Command last = commands[commands.Count - 1];
			if (last != parent)
			{
				commands.Remove(last);
				last.Stop();
				replaced.Add(last);
			}
		}
		commands.Add(kept);
	}

	CreatePrefabCommand Find(string screen)
	{
		if (string.IsNullOrEmpty(screen))
			return null;
		for (int i = commands.Count - 1; i >= 0; --i)
		{
			CreatePrefabCommand c = commands[i] as CreatePrefabCommand;
			if (c != null && System.Array.IndexOf(c.create, screen) >= 0)
				return c;
		}
		return null;
	}

	/// <summary>
	/// Puts the pool's last command on the manager's stack, so back undoes it.
	/// </summary>
	public void RegisterUndo(string name)
	{
		if (commands.Count > 0)
			manager.PushCommand(commands[commands.Count - 1]);
	}

	public void ProcessUnDo(Command command)
	{
		commands.Remove(command);
	}

	public void PopLastUndo()
	{
		toRedo = null;
		if (replaced.Count > 0)
		{
			toRedo = replaced[replaced.Count - 1];
			replaced.RemoveAt(replaced.Count - 1);
		}
	}

	/// <summary>
	/// Does again the command that the undone one had replaced.
	/// </summary>
	public void Undo(string name)
	{
		Command c = toRedo;
		toRedo = null;
		if (c != null)
		{
			c.state = CommandState.None;
			c.Do();
		}
	}

	public void Clear()
	{
		for (int i = commands.Count - 1; i >= 0; --i)
		{
			manager.RemoveCommand(commands[i]);
			commands[i].Stop();
		}
		commands.Clear();
		foreach (Command c in replaced)
			manager.RemoveCommand(c);
		replaced.Clear();
		toRedo = null;
	}
}
