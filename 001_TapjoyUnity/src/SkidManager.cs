using UnityEngine;

/// <summary>
/// The scene's skidmark holder: skidMark for marks on the road and skidMarkGrass for marks on grass.
/// CarVisuals takes them from the instance instead of the scene's single Skidmarks.
/// </summary>
public class SkidManager : MonoBehaviour
{
	public static SkidManager instance;

	public Skidmarks skidMark;
	public Skidmarks skidMarkGrass;

	void Awake()
	{
		instance = this;
	}
}
