/*
 * Each frame, asks the UIWidget on the same object to fit its width or height to its aspect ratio,
 * as type selects. The component disables itself when there is no widget.
 */
using UnityEngine;

public class FixUIWidgetToAspectRatio : MonoBehaviour {

    public enum FixType
    {
        None,
        Width,
        Height
    };
    public FixType type;
    UIWidget ui;
	void Start () {
        ui = GetComponent<UIWidget>();
        if (ui == null)
            enabled = false;

	}
	
	// Update is called once per frame
	void Update () {
        if (ui == null)
            return;
        if (type == FixType.Width)
            ui.ChangeWidthToAspectRatio();
        else if (type == FixType.Height)
            ui.ChangeHeightToAspectRatio();
	}
}
