// NGUI replacement (NGUI 2.x buttons): buttons enable and disable through their collider, image buttons swap sprites when pressed, button sounds play on click, event listeners pass presses to their delegate; nothing is drawn.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mEnabled = true;

	// A disabled button's collider is off, so touches no longer reach it.
	public bool isEnabled
	{
		get { Collider c = collider; return c != null ? c.enabled : mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
		}
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;

	public bool isEnabled
	{
		get { Collider c = collider; return c != null ? c.enabled : mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
			if (target != null) target.spriteName = value ? normalSprite : disabledSprite;
		}
	}

	void OnPress(bool pressed)
	{
		if (isEnabled && target != null) target.spriteName = pressed ? pressedSprite : normalSprite;
	}
}

public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;

	// Plays through the listener's audio source, as a click is heard where the listener is.
	void OnClick()
	{
		if (!enabled || audioClip == null) return;
		AudioListener listener = FindObjectOfType<AudioListener>();
		if (listener == null) return;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(audioClip);
	}
}

// Passes the presses its object receives to the delegate a script sets.
public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;

	void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	/// <summary>The listener of this object, added the first time it is asked for.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
