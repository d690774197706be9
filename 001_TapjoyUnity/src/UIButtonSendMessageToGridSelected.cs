/*
 * A button that forwards a click as the named message to a grid's selected object, and turns
 * itself on only for selected cars that have body textures.
 */
using UnityEngine;

public class UIButtonSendMessageToGridSelected : MonoBehaviour
{
	public UIGridSelected grid;
	public string function;
	// Use this for initialization
	void Start()
	{

	}

	void OnClick()
	{
		if (grid != null)
			if (grid.Selected != null)
				grid.Selected.SendMessage(function);
	}

	public void OnSelectItem(GameObject car)
	{
		CarInformations ci = car.GetComponent<CarInformations>();
		if (ci != null)
		{
			if (ci.allBodyTexturesNames.Length > 0)
			{
				UITextureDynamic btn = gameObject.GetComponentInChildren<UITextureDynamic>();
				if (btn != null)
				{
					btn.enabled = true;
				}
				gameObject.collider.enabled = true;
				Animator anim = gameObject.GetComponent<Animator>();
				// Restarts the "SprayCan" animation from its start; this object needs both an
				// Animator and a collider.
				anim.Play("SprayCan", -1, 0);
			}
			else
			{
				UITextureDynamic btn = gameObject.GetComponentInChildren<UITextureDynamic>();
				if (btn != null)
				{
					btn.enabled = false;
				}
				gameObject.collider.enabled = false;
			}
		}
	}
}
