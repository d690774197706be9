using UnityEngine;

/// <summary>
/// Kept on a car: knows the body texture or colour its paint scripts last applied.
/// </summary>
public class OnBodyTextureChanged : MonoBehaviour
{
	public string currentBody = string.Empty;

	public void ChangeBodyTo(string texName)
	{
		currentBody = texName;
	}
}
