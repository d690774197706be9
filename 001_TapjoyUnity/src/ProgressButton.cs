using UnityEngine;

/// <summary>
/// A HUD button for a boost (nos, smoke, effect, slow motion, siren) with its count label: enabled
/// it can be pressed; disabled its collider is off and it is faded; in use it shows its "active"
/// child while the boost runs.
/// </summary>
public class ProgressButton : MonoBehaviour
{
	UILabel label;

	public void SetLabel(string text)
	{
		if (label == null)
			label = GetComponentInChildren<UILabel>(true);
		if (label != null)
			label.text = text;
	}

	public void MakeEnabled()
	{
		SetState(true, false);
	}

	public void MakeDisabled()
	{
		SetState(false, false);
	}

	public void InUse()
	{
		SetState(true, true);
	}

	public void NotInUse()
	{
		SetState(true, false);
	}

	void SetState(bool usable, bool inUse)
	{
		if (collider != null)
			collider.enabled = usable;
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true))
			sprite.alpha = usable ? 1f : 0.5f;
		utiles.enableChildrenByName(transform, inUse, "active");
	}
}
