using UnityEngine;

/// <summary>
/// A tab button of a tabbed screen: a click shows its page, hides the pages of the tabs beside it
/// and tells the screen (OnTabSelect, sent upwards with the tab). A hidden tab takes no click; one
/// marked activateOnStart clicks itself when it is first shown.
/// </summary>
public class Tab : MonoBehaviour
{
	public bool activateOnStart;
	public GameObject page;

	void Start()
	{
		if (activateOnStart)
			OnClick();
	}

	void OnClick()
	{
		if (!gameObject.activeInHierarchy)
			return;
		foreach (Tab tab in transform.parent.GetComponentsInChildren<Tab>(true))
			if (tab.page != null)
				tab.page.SetActive(tab == this);
		SendMessageUpwards("OnTabSelect", gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
