using UnityEngine;

/// <summary>
/// The selected item of a grid: a new selection sends OnUnSelectItem to the old item,
/// OnSelectItem to the new one, and OnSelectItem with the item to each target.
/// </summary>
public class UIGridSelected : MonoBehaviour
{
	public enum Alighnment
	{
		Horizontal,
		Vertical,
		Both,
	}

	public Alighnment alighnment = Alighnment.Both;
	public GameObject[] targets = new GameObject[0];
	GameObject selected;

	public GameObject Selected
	{
		get
		{
			return selected;
		}
		set
		{
			if (value == selected)
				return;
			if (selected != null)
				selected.SendMessage("OnUnSelectItem", SendMessageOptions.DontRequireReceiver);
			ForceSelected(value);
		}
	}

	public void ForceSelected(GameObject item)
	{
		selected = item;
		if (item == null)
			return;
		item.SendMessage("OnSelectItem", SendMessageOptions.DontRequireReceiver);
		foreach (GameObject target in targets)
			if (target != null)
				target.SendMessage("OnSelectItem", item, SendMessageOptions.DontRequireReceiver);
	}
}
