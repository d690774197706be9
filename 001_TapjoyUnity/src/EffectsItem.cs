using UnityEngine;

/// <summary>
/// A button of the camera filter list: a click asks EffectsManager to switch filter id, and the
/// manager marks the item selected (its selectedMark shown) while that filter is on.
/// </summary>
public class EffectsItem : MonoBehaviour
{
	public int id;
	public GameObject selectedMark;

	void OnClick()
	{
		if (EffectsManager.instance != null)
			EffectsManager.instance.EnableFilter(this);
	}

	public void Select(bool selected)
	{
		if (selectedMark != null)
			selectedMark.SetActive(selected);
	}
}
