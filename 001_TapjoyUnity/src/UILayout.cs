using UnityEngine;

/// <summary>
/// Tells its object's scripts, through OnLayoutChanged, the screen's aspect whenever it changes.
/// </summary>
public class UILayout : MonoBehaviour
{
	float aspect;

	void Update()
	{
		float current = (float)Screen.width / Screen.height;
		if (current != aspect)
		{
			aspect = current;
			SendMessage("OnLayoutChanged", aspect, SendMessageOptions.DontRequireReceiver);
		}
	}
}
