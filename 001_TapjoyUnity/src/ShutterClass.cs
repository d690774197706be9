using UnityEngine;

/// <summary>
/// The loading shutter: it closes over the screen (animFinished once closed), and backAnim opens
/// it again, after which it is gone. It runs on real time, as loading pauses nothing else.
/// </summary>
public class ShutterClass : MonoBehaviour
{
	public bool back_Anim;
	public bool animFinished;
	public float duration = 0.5f;
	float elapsed;
	bool opening;

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		if (elapsed < duration)
			return;
		if (opening)
			Destroy(transform.root.gameObject);
		else
			animFinished = true;
	}

	public void backAnim()
	{
		opening = true;
		elapsed = 0f;
	}
}
