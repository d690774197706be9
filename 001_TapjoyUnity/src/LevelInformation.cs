using UnityEngine;

/// <summary>
/// Held by an arena item of a grid: the item's name is the level's, and a locked arena can't be chosen.
/// </summary>
public class LevelInformation : MonoBehaviour
{
	public bool isLocked;
}
