/*
 * Holds a lobby player's name, state, ready flag and master-client status, copied from a
 * PhotonPlayer by Set.
 */
using UnityEngine;

public class PhotonPlayerInformation : MonoBehaviour
{
    public string state = string.Empty;
    public string name;
    public PhotonPlayer player;
    public GameObject playerObject;
    public bool readyToStart;
    public bool isServer;
    void Start()
    {

    }

    public void Set(PhotonPlayer info)
    {
        this.name = info.name;
        player = info;
        // A player without "readyToStart" gets false written into its custom properties, so the
        // cast below always has a value.
        if (!info.customProperties.ContainsKey("readyToStart"))
        {
            info.customProperties["readyToStart"] = false;
        }
        readyToStart = (bool)info.customProperties["readyToStart"];
        this.state = (string)info.customProperties["state"];
        isServer = info.isMasterClient;

        PhotonCickPlayer kick = utiles.GetComponentBy<PhotonCickPlayer>(transform);
        // The kick control found under this object is handed this component.
        kick.Set(this);
    }

    void OnSelectItem()
    {

    }
    void OnUnSelectItem()
    {

    }


    void OnPress(bool pressed)
    {
        if (pressed)
        {
        }
    }
}
