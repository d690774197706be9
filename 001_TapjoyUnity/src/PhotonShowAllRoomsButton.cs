/*
 * Connects to the lobby and opens the room list. connect leaves any current room and waits for the
 * region search to finish. It then connects and polls once a second, first for a connection and
 * then for the joined-lobby state. Whenever NetworkLobby.RequireConnection reports true, it
 * restarts itself. Once in the lobby it saves the multiplayer game type and pushes the hosts
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PhotonShowAllRoomsButton : MonoBehaviour
{
    Manager m;
    GuiManager gui;
    bool pressed;
    PhotonPingManager pingManager;
    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one stored.
    /// </summary>
    public static PhotonShowAllRoomsButton Instance;
    public UILabel regionPingLabel;

    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {

    }
    void OnDestroy()
    { }

    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            StartCoroutine("connect");
        }


    }

    public void ForcePress()
    {
        StartCoroutine("connect");
    }

    IEnumerator connect()
    {
        if (PhotonNetwork.inRoom)
        {
            // The players screen is destroyed before the room is left.
            GameObject go=GameObject.Find("photon_multiplayer_players");
            DestroyImmediate(go,true);
            PhotonNetwork.LeaveRoom();
        }
        pressed = true;
        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }
        NetworkLobby.Connect();
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(1);
            Debug.Log("wait connection PhotonNetwork.connectionStateDetailed  is " + PhotonNetwork.connectionStateDetailed);
            // повтор попыток
            if (NetworkLobby.RequireConnection())
            {
                // On a retry the progress display is removed, and a fresh connect coroutine takes
                // over while this one ends with yield break.
                GuiManager.DestroyLastProgress();
                StartCoroutine("connect");
                yield break;
            }

        }
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(1);
            Debug.Log("wait JoinedLobby PhotonNetwork.connectionStateDetailed  is " + PhotonNetwork.connectionStateDetailed);
            // повтор попыток
            if (NetworkLobby.RequireConnection())
            {
                GuiManager.DestroyLastProgress();
                StartCoroutine("connect");
                yield break;
            }

        }

        GuiManager.DestroyLastProgress();
        PlayerPrefsWrapper.SetString("gameType", "multiplayer");
        GuiManager.PushGui("photon_multiplayer_hosts", "photon_multiplayer_menu");
    }

    void OnJoinedRoom()
    {
        UIClickParentLocker.clearClick(this);
    }
}
