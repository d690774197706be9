// NGUI replacement (NGUI 2.x cameras): UICamera keeps the selected object and tells it OnSelect; drag cameras move their draggable camera on OnDrag; nothing is drawn or ray-cast.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject mSelected;

	// The object that has focus: the one losing it hears OnSelect(false), the new one OnSelect(true).
	public static GameObject selectedObject
	{
		get { return mSelected != null ? mSelected : null; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = null;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSelected = value;
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;

	// The view follows the finger, so the camera moves against the drag.
	internal void Drag(Vector2 delta)
	{
		if (!enabled) return;
		transform.localPosition -= new Vector3(delta.x, delta.y, 0f);
	}
}
