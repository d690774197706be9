using UnityEngine;

public enum CommandState
{
	None,
	Do,
	UnDo,
	Stop,
}

/// <summary>
/// A step of the menus that can be done and undone. Commands kept in a pool live as clones under
/// the CommandsRoot, so they outlive the screen whose button started them.
/// </summary>
public class Command : MonoBehaviour
{
	public Manager manager;
	public AddToPoolProperty addToPoolProperty = new AddToPoolProperty();
	public CommandState state;

	void Awake()
	{
		if (manager == null)
			manager = Manager.Instance;
	}

	public virtual void Do()
	{
		state = CommandState.Do;
	}

	public virtual void UnDo()
	{
		state = CommandState.UnDo;
	}

	public virtual void Stop()
	{
		state = CommandState.Stop;
	}

	public virtual void OnDone()
	{
	}

	public virtual void OnUndoDone()
	{
	}

	public virtual void _OnLevelWasLoaded()
	{
	}

	public virtual Command Clone()
	{
		GameObject go = new GameObject("commandClone");
		go.transform.parent = CommandsRoot.Get().transform;
		Command ret = (Command)go.AddComponent(GetType());
		ret.CloneBaseFrom(this);
		return ret;
	}

	public void CloneBaseFrom(Command other)
	{
		manager = other.manager;
		state = other.state;
		addToPoolProperty = new AddToPoolProperty();
		addToPoolProperty.poolName = other.addToPoolProperty.poolName;
		addToPoolProperty.addType = other.addToPoolProperty.addType;
		addToPoolProperty.dependsOn = other.addToPoolProperty.dependsOn;
	}
}
