/*
 * Copies a UIInput's text into a PhotonNetworkHostsFiller's Filter. Either missing reference is
 * filled on first use, and the scene is searched for the filler; if none is found, it logs an
 * error and returns.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class HostsFilter : MonoBehaviour {

	public PhotonNetworkHostsFiller HostsFiller;
	public UIInput inputField;
    public void DoFilter()
    {
        if (inputField == null)
            inputField = GetComponent<UIInput>();
        if (HostsFiller == null)
            HostsFiller = FindObjectOfType<PhotonNetworkHostsFiller>();
        if (HostsFiller == null)
        {
            Debug.LogError("Hosts Filler not found!");
            return;
        }
        HostsFiller.Filter = inputField.text;
    }


}
