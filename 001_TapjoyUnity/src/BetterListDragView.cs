/*
 * Forwards NGUI drag and scroll events on this widget to a BetterList, optionally locking the drag
 * to one axis. It also briefly suppresses camera rotation while the user presses or drags. Awake
 * resolves the list once, either from a serialized target or from the parents.
 */
using UnityEngine;


[ExecuteInEditMode]
public class BetterListDragView : IgnoreTimeScale {

    public BetterList draggableCamera;

    public UIGridSelected.Alighnment dragDir = UIGridSelected.Alighnment.Both;

    [HideInInspector][SerializeField] Component target;

    void Awake ()
    {
	
		// The serialized target is used once to find or add the BetterList, and is then cleared.
		if (target != null)
		{
			if (draggableCamera == null)
			{
				draggableCamera = target.GetComponent<BetterList>();
				if (draggableCamera == null) draggableCamera = target.gameObject.AddComponent<BetterList>();
			}
			target = null;
		}
		else if (draggableCamera == null)
		{
			draggableCamera = NGUITools.FindInParents<BetterList>(gameObject);
		}
    }
    void OnPress(bool pressed)
    {
        if (pressed == true)
        {
            CameraRotate cameraRotate = CameraRotate.instance;
            if(cameraRotate == null)
                cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
            if (cameraRotate == null)
                return;
            // Only raises the suppression time, so a longer pending value is not shortened.
            if (cameraRotate.DisableRotating < 0.2f)
                 cameraRotate.DisableRotating = 0.2f;
        }
    }
	void OnDrag (Vector2 delta) 
	{
		if (enabled && gameObject.active && draggableCamera != null)
		{
            if (dragDir == UIGridSelected.Alighnment.Horizontal)
            {
                delta.y = 0;
            }
            else if (dragDir == UIGridSelected.Alighnment.Vertical)
            {
                delta.x = 0;
            }
		    draggableCamera.Drag(delta);
		}

        // Runs even when the list is disabled or missing, so dragging still blocks rotation.
        CameraRotate cameraRotate = CameraRotate.instance;
        if (cameraRotate == null)
            cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
        if (cameraRotate == null)
            return;
 
        if (cameraRotate.DisableRotating < 0.1f)
            cameraRotate.DisableRotating = 0.1f;
    }
    void OnScroll (float delta)
    {
        if (enabled && gameObject.active && draggableCamera != null)
            draggableCamera.Scroll(delta);
    }
}
