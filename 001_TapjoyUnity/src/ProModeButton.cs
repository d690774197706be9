/*
 * Toggle for the room's pro mode that only the master client sees. Awake registers the static
 * instance and hides both icons and the label. OnJoinedRoom and OnMasterClientSwitched then show
 * the label plus icon (pro on) or icon_d (pro off) to the master, and hide everything for other
 * players. A click, accepted only from the master, flips NetworkLobby.isPro and publishes it as
 * the room's "proMode" custom property. In Soccer rooms the button destroys itself.
 */
using System;
using UnityEngine;

public class ProModeButton : MonoBehaviour
{
    public UITextureDynamic icon;
    public UITextureDynamic icon_d;
    public UILabel label;
    public static ProModeButton instance;
    /// <summary>
    /// The most recently awakened button becomes the static instance, and OnDestroy clears that
    /// static field.
    /// </summary>
    private void Awake()
    {
        ProModeButton.instance = this;
        this.icon.gameObject.SetActive(false);
        this.icon_d.gameObject.SetActive(false);
        if (this.label)
        {
            this.label.gameObject.SetActive(false);
        }
    }
    private void OnDestroy()
    {
        ProModeButton.instance = null;
    }
    private void Start()
    {
    }
    private void OnClick()
    {
        // Clicks from players who are not the master are ignored.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        NetworkLobby.isPro = !NetworkLobby.isPro;
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
        hashtable["proMode"] = NetworkLobby.isPro;
        // Only the "proMode" key is sent.
        PhotonNetwork.room.SetCustomProperties(hashtable, null, NetworkLobby.UseWebRooms);
        this.icon.gameObject.SetActive(NetworkLobby.isPro);
        this.icon_d.gameObject.SetActive(!NetworkLobby.isPro);
    }
    public void OnJoinedRoom()
    {
        // Rooms whose "RoomType" property is "Soccer" get no pro toggle, so the whole object is
        // removed.
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("RoomType") && (string)PhotonNetwork.room.customProperties["RoomType"] == "Soccer")
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            if (!PhotonNetwork.isMasterClient)
            {
                this.icon.gameObject.SetActive(false);
                this.icon_d.gameObject.SetActive(false);
                if (this.label) this.label.gameObject.SetActive(false);
            }
            else
            {
                this.icon.gameObject.SetActive(NetworkLobby.isPro);
                this.icon_d.gameObject.SetActive(!NetworkLobby.isPro);
                if (this.label) this.label.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Applies the same visibility rule as OnJoinedRoom when the master role moves. The player
    /// argument is not read; PhotonNetwork.isMasterClient decides.
    /// </summary>
    public void OnMasterClientSwitched(PhotonPlayer player)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            this.icon.gameObject.SetActive(false);
            this.icon_d.gameObject.SetActive(false);
            if (this.label) this.label.gameObject.SetActive(false);
        }
        else
        {
            this.icon.gameObject.SetActive(NetworkLobby.isPro);
            this.icon_d.gameObject.SetActive(!NetworkLobby.isPro);
            if (this.label) this.label.gameObject.SetActive(true);
        }
    }
}
