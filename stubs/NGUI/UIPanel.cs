// NGUI replacement (NGUI 2.x panel and anchor): the panel draws nothing, so refreshing it has nothing to rebuild; the anchor keeps its offset.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Nothing is drawn: widgets hold their state already, so there is no draw list to rebuild.
	public void Refresh() { }

	// Brings every panel up to date at once; with nothing drawn, each is already.
	public static void lateUpdates()
	{
		foreach (UIPanel panel in FindObjectsOfType<UIPanel>()) panel.Refresh();
	}
}

public class UIAnchor : MonoBehaviour
{
	// Offset from the anchored side, as a fraction of the screen.
	public Vector2 relativeOffset = Vector2.zero;
}
