/*
 * The Start/Ready button of a room. It stays hidden and unpressable until OnJoinedRoom; after that
 * the master client sees "Start" and the others see "Ready", and OnMasterClientSwitched swaps them
 * when the master changes. If the master's "gameStarted" is true at join time, the button is
 * skipped and the room's track loads at once.
 */
using UnityEngine;
public class PhotonStart : MonoBehaviour {
    Manager m;
	// Use this for initialization
	void Start () {
        // Collider, texture and label are switched off together so the button can neither be
        // pressed nor seen; OnPress and OnJoinedRoom toggle the same three.
        collider.enabled = false;
        GetComponentInChildren<UITextureDynamic>().enabled = false;
        GetComponentInChildren<UILabel>().enabled = false;
        // Level prefix 0 is set both globally and on NetworkLobby's photonView.
        PhotonNetwork.SetLevelPrefix(0);
        NetworkLobby.Instance.photonView.prefix = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (ProModeButton.instance != null)
            ProModeButton.instance.gameObject.SetActive(false);
            // Without a saved "gameTrack", the first track in TrackListData is used; if that
            // instance is missing, the empty string is passed on.
            string track = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);
            if (string.IsNullOrEmpty(track))
            {
                TrackListData gameData = TrackListData.Instance;
                if (gameData)
                {
                    track = gameData.tracks[0].name;
                }
            }
            LoadPhotonLevelCommand.Load(track);

            GameObject jj = GameObject.Find("garageButton");
            if (jj)
            {
                jj.SetActiveRecursively(false);
            }
            // The button switches itself off after a press, so it cannot be pressed again until
            // OnJoinedRoom turns it back on.
            collider.enabled = false;
            GetComponentInChildren<UITextureDynamic>().enabled = false;
            GetComponentInChildren<UILabel>().enabled = false;
        }
    }

    public void OnJoinedRoom()
    {
        // A master without "gameStarted" is treated as not started, and false is written into the
        // local copy of its properties.
        if (!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
        {
            PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
        }
        if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
        {
            PhotonNetwork.SetLevelPrefix(0);
            PhotonNetwork.player.customProperties["gameStarted"] = true;
            string track = (string)PhotonNetwork.room.customProperties["gameTrack"];
            // The room's "gameTrack" is loaded through NetworkLobby's LoadLevel coroutine with the
            // current network time.
            NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(track, 1,(float)PhotonNetwork.time));
        }
        else
        {
            collider.enabled = true;
            GetComponentInChildren<UITextureDynamic>().enabled = true;
            GetComponentInChildren<UILabel>().enabled = true;
            if (PhotonNetwork.isMasterClient)
            {
                utiles.enableChildrenByName(transform, false, "Ready");
                utiles.enableChildrenByName(transform, true, "Start");
            }
            else
            {
                utiles.enableChildrenByName(transform, false, "Start");
                utiles.enableChildrenByName(transform, true, "Ready");
            }



        }
    }

    public void OnMasterClientSwitched(PhotonPlayer player)
    {
        ServerCountStart luachCount1 = FindObjectOfType(typeof(ServerCountStart)) as ServerCountStart;
        if (luachCount1 != null)
        {
            luachCount1.Hide();
        }
        GuiManager guiManager = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        if (player == PhotonNetwork.player)
        {

            // When this client becomes master and was already ready, the lobby moves straight to
            // "DoStartGame".
            if (!player.customProperties.ContainsKey("readyToStart"))
            {
                PhotonNetwork.player.customProperties["readyToStart"] = false;
            }
            bool lll = (bool)player.customProperties["readyToStart"];
            if (lll)
            {
                NetworkLobby.Instance.NextState("DoStartGame");
            }
        }

        // The Start/Ready swap is repeated for every client, not only the new master.
        if (PhotonNetwork.isMasterClient)
        {
            utiles.enableChildrenByName(transform, false, "Ready");
            utiles.enableChildrenByName(transform, true, "Start");
        }
        else
        {
            utiles.enableChildrenByName(transform, false, "Start");
            utiles.enableChildrenByName(transform, true, "Ready");
        }


    }
}
