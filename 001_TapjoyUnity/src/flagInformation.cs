using UnityEngine;

/// <summary>
/// Held by a flag item of a grid: the name of the flag's texture file.
/// </summary>
public class flagInformation : MonoBehaviour
{
	public string fileName;
}
