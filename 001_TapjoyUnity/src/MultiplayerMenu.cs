/*
 * On start, shows the main multiplayer panel and hides the customize, connection-testing, server,
 * host-list and name panels. Each path must exist under this object, because Find returns null for
 * a missing one.
 */
using UnityEngine;

public class MultiplayerMenu : MonoBehaviour {
	void Start()
	{
        transform.Find("Camera/Anchor/Panel/multiplayer_main").gameObject.SetActive(true);
        transform.Find("Camera/Anchor/Panel/customize").gameObject.SetActive(false);
        transform.Find("Camera/Anchor/Panel/multiplayer_connectionTesting").gameObject.SetActive(false);
        transform.Find("Camera/Anchor/Panel/serverScreen").gameObject.SetActive(false);

        transform.Find("Camera/Anchor/Panel/hostList").gameObject.SetActive(false);
        transform.Find("Camera/Anchor/Panel/name").gameObject.SetActive(false);
	}
}
