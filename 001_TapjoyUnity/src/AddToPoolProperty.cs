using System;

/// <summary>
/// Where a command goes when it is done: its pool, whether it is added or replaces the pool's last
/// command, and the name of the screen it depends on.
/// </summary>
[Serializable]
public class AddToPoolProperty
{
	public enum AddType
	{
		Add,
		ReplaceLast,
	}

	public string poolName = string.Empty;
	public AddType addType;
	public string dependsOn = string.Empty;
}
