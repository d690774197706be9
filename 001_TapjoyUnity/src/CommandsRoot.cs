using UnityEngine;

/// <summary>
/// The parent of every command clone.
/// </summary>
public class CommandsRoot : MonoBehaviour
{
	public static CommandsRoot Get()
	{
		CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (cr == null)
			cr = new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		return cr;
	}
}
