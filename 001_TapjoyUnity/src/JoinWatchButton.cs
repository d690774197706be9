/*
 * A lobby list entry for one Photon room, held as a RoomInfo or a WebRoomInfo depending on
 * NetworkLobby.UseWebRooms, that joins that room when tapped. SetRoom hides the entry unless the
 * room's version equals the client's, it has space, it is not blocked and it is not a Free room.
 * It also switches between the join and watch labels from the Full property. A tap that is not a
 * drag goes through an optional password prompt to Load, which rechecks the conditions with a
 * message for each failure and starts the join coroutine. join reconnects to the lobby and
 * requests a token. TakeTheToken sets the player's properties and calls JoinRoom, and OnJoinedRoom
 * loads the track if the master's game has already started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class JoinWatchButton : MonoBehaviour
{

    public UILabel joinLabel;
    public UILabel watchLabel;
    RoomInfo room;
    WebRoomInfo webRoom;


    public bool isHangout;


    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
    }
    float dragDelta = 0;
    /// <summary>
    /// Accumulates vertical drag since the last press; OnPress resets it, and OnClick reads it.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        dragDelta += delta.y;
    }
    void OnPress(bool press)
    {
        if (press)
            dragDelta = 0;
    }
    void logFlurry()
    {
    }
    void doSelect(bool selected)
    {
        // A child is active when "its first "_d" sits at the end of its name" differs from
        // selected. For example, "bg_d" (IndexOf 2 == Length - 2) is hidden when selected and
        // shown when not.
        foreach (Transform ss in transform)
            ss.gameObject.SetActive(!((ss.name.IndexOf("_d") == (ss.name.Length - 2) == selected)));
    }
    void OnDestroy()
    {

    }

    public void SetRoom(object obj)
    {
        // The as casts leave whichever type does not match as null; an object of neither type
        // leaves both null, and the entry is hidden.
        room = obj as RoomInfo;
        webRoom = obj as WebRoomInfo;
        isHangout = false;
        if (NetworkLobby.UseWebRooms)
        {
            gameObject.SetActive(webRoomIsJoinable());
        }
        else
        {
            gameObject.SetActive(roomIsJoinable());
        }


        // Skipped when the entry, or a parent, is inactive; without a Full key the labels keep
        // their previous state.
        if (gameObject.activeInHierarchy && room != null)
        {
            if (room.customProperties.ContainsKey("Full"))
            {
                isFull = (bool)room.customProperties["Full"];
                joinLabel.gameObject.SetActive(!isFull);
                watchLabel.gameObject.SetActive(isFull);
            }
        }

        if (gameObject.activeInHierarchy && webRoom != null)
        {
            if (webRoom.CreateOptions.CustomProperties.ContainsKey("Full"))
            {
                isFull = (bool)webRoom.CreateOptions.CustomProperties["Full"];
                joinLabel.gameObject.SetActive(!isFull);
                watchLabel.gameObject.SetActive(isFull);
            }
        }
    }
    private bool roomIsJoinable()
    {
        if (room == null)
            return false;
        // Older and newer room versions are both rejected, so only an exact match is listed.
        double rversion = (double)room.customProperties["version"];
        if (rversion < NetworkLobby.version)
            return false;
        if (rversion > NetworkLobby.version)
            return false;
        if (room.playerCount >= room.maxPlayers)
            return false;


        // Adds a false default to the room's table so the bool unboxing below always has a value.
        if (!room.customProperties.ContainsKey("sessionIsBlocked"))
            room.customProperties["sessionIsBlocked"] = false;

        bool sessionIsBlocked = (bool)room.customProperties["sessionIsBlocked"];
        if (sessionIsBlocked)
        {
            return false;
        }
        // Free rooms set isHangout and are hidden; as string yields null for a non-string value,
        // so such a room is not treated as Free.
        if ((room.customProperties["RoomType"] as string) == "Free")
        {
            isHangout = true;
            return false;
        }
        return true;
    }
    private bool webRoomIsJoinable()
    {
        if (webRoom == null)
            return false;
        double rversion = (double)webRoom.CreateOptions.CustomProperties["version"];
        if (rversion < NetworkLobby.version)
            return false;
        if (rversion > NetworkLobby.version)
            return false;
        // For web rooms, ActorNr serves as the current player count.
        if (webRoom.ActorNr >= webRoom.CreateOptions.MaxPlayers)
            return false;

        if (!webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
            webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;

        bool sessionIsBlocked = (bool)webRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (sessionIsBlocked)
        {
            return false;
        }
        if ((webRoom.CreateOptions.CustomProperties["RoomType"] as string) == "Free")
        {
            isHangout = true;
            return false;
        }
        return true;
    }
    void OnClick()
    {

        // A drag of more than 5 units, up or down, counts as a scroll, not a join.
        if (Mathf.Abs(dragDelta) > 5)
            return;
        // A set room is required; Load below picks room or webRoom by UseWebRooms, so the field
        // matching the mode must be the one set.
        if (room == null && webRoom == null)
        {
            Debug.LogError("null room");
            return;
        }


        // If a password is set, joining waits for the prompt; OnPasswordSubmit calls Load only
        // when the entered password matches.
        if (NetworkLobby.IsRoomPasswordProtected(room, webRoom))
        {
            GuiManager.ShowEnterPasswordMessage(gameObject);
        }
        else
        {
            Load();
        }

    }

    void Load()
    {
        // Load repeats the listing checks with a message for each failure: old version, newer
        // version, full room, blocked session (shown as less than two minutes left), and soccer
        // arena not unlocked.
        double rversion = NetworkLobby.UseWebRooms ? (double)webRoom.CreateOptions.CustomProperties["version"] : (double)room.customProperties["version"];
        if (rversion < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            return;
        }
        if (rversion > NetworkLobby.version)
        {
            GuiManager.ShowUpdateToJoin();
            return;
        }

        int playerCount = NetworkLobby.UseWebRooms ? (int)webRoom.ActorNr : (int)room.playerCount;
        int maxPlayers = NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.MaxPlayers : (int)room.maxPlayers;

        if (playerCount >= maxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            return;
        }
        bool sessionIsBlocked = false;
        if (NetworkLobby.UseWebRooms)
        {
            if (!webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
                webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
            sessionIsBlocked = (bool)webRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        }
        else
        {
            if (!room.customProperties.ContainsKey("sessionIsBlocked"))
                room.customProperties["sessionIsBlocked"] = false;
            sessionIsBlocked = (bool)room.customProperties["sessionIsBlocked"];
        }
        if (sessionIsBlocked)
        {
            GuiManager.ShowLessThanTwoMinutesLeft();
            return;
        }

        if (NetworkLobby.IsRoomSoccer(room, webRoom))
        {
            if (!ToggleUnlockButton.SoccerArena)
            {
                GuiManager.ShowYouDontHaveSoccerArena();
                return;
            }

        }
        // Stopping by name first means a repeated tap restarts the join instead of running two at
        // once.
        StopCoroutine("join");
        StartCoroutine("join");
    }



    void OnPasswordSubmit(string password)
    {
        if (NetworkLobby.IsRoomPasswordEquals(room, webRoom, password))
            Load();
        else
            GuiManager.ShowWrongPasswordMessage();
    }
    void OnPasswordCancel(string password)
    {
    }

    bool isFull = false;
    IEnumerator join()
    {

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        // Connect waits for any best-region search to finish; web rooms connect to their own
        // region code.
        while (NetworkLobby.FindingBestRegion)
            yield return null;

        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.Connect(webRoom.GetRegionCodeStr());
        }
        else
        {
            NetworkLobby.Connect();
        }

        // Polls every 0.2 s, first until connected and then until the client reaches JoinedLobby.
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
            yield return new WaitForSeconds(0.2f);

        GuiManager.DestroyLastProgress();
        int playerCount, maxPlayers;
        if (NetworkLobby.UseWebRooms)
        {
            playerCount = webRoom.ActorNr;
            maxPlayers = webRoom.CreateOptions.MaxPlayers;
        }
        else
        {
            playerCount = (int)room.playerCount;
            maxPlayers = (int)room.maxPlayers;
        }

        // Capacity is checked once more from the stored room data before any token is requested.
        if (playerCount < maxPlayers)
        {
            logFlurry();
            NetworkLobby.Instance.state = "DoConnect";
            // tokenRequested blocks a second request until TakeTheToken is called back on this
            // object.
            if (!tokenRequested)
            {
                tokenRequested = true;
                InAppRecieptManager.GiveMeToken(
                        gameObject, "TakeTheToken", string.Empty
                    );
            }
        }
    }
    bool tokenRequested = false;
    public void TakeTheToken(TokenReply tokenReply)
    {
        // Cleared before anything else, so a later tap can request again even when this reply
        // carries an error.
        tokenRequested = false;
        // Proceeds when the reply has no error, or always under ConfigFile.underDebugging;
        // otherwise the error is shown.
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            Debug.Log("TakeTheToken");
            // Random.Range with ints excludes the upper bound, so the fallback name is "guest"
            // plus 0 to 998.
            string playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
            PhotonNetwork.playerName = playerName;
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
            ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
            properties["SessionToken"] = tokenReply.Token;
            properties["SessionVip"] = tokenReply.Vip;
            properties["SessionSandKing"] = tokenReply.SandKing;
            properties["SessionBeast"] = tokenReply.Beast;
            properties["SessionClubCar"] = tokenReply.ClubCar;
            properties["CarID"] = CarInformations.GetSelectedCarID();
            properties["platform"] = NetworkLobby.DevicePlatform;
            PhotonNetwork.player.SetCustomProperties(properties, null, false);

            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = (string)GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null)
            {
                if (DriftClubManager.instance.joinedClub != null)
                    PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
            }
            int playerCount = NetworkLobby.UseWebRooms ? (int)webRoom.ActorNr : (int)room.playerCount;
            bool containsKey = NetworkLobby.UseWebRooms ? webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount") : room.customProperties.ContainsKey("PlayersCount");
            // Unless this is a hangout, the PlayersCount and MaxPlayers room properties override
            // the room's own counts. For example, playerCount 3 and maxPlayers 8 with PlayersCount
            // 6 and MaxPlayers 6 gives 6 >= 6, so the player joins as a watcher.
            if (!isHangout && containsKey)
                playerCount = (int)(NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.CustomProperties["PlayersCount"] : (int)room.customProperties["PlayersCount"]);

            int maxPlayers = NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.MaxPlayers : (int)room.maxPlayers;
            bool containsKey2 = NetworkLobby.UseWebRooms ? (webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers")) : room.customProperties.ContainsKey("MaxPlayers");
            if (!isHangout && containsKey2)
                maxPlayers = (int)(NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.CustomProperties["MaxPlayers"] : (int)room.customProperties["MaxPlayers"]);

            if (!isHangout && playerCount >= maxPlayers)
            {
                // A watcher joins with score -1.
                PhotonNetwork.player.customProperties["watcher"] = true;
                PhotonNetwork.player.customProperties["score"] = -1;
            }
            // Marks the join as started here, so OnJoinedRoom acts only on joins from this button.
            NetworkLobby.guiState = "LeaderboardJoin";
            string roomName = NetworkLobby.UseWebRooms ? (string)webRoom.GameId : (string)room.name;
            PhotonNetwork.JoinRoom(roomName);
        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }

    /// <summary>
    /// Photon callback. The master client returns at once; other clients load the room's gameTrack
    /// if the master's gameStarted flag is set.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (NetworkLobby.guiState != "LeaderboardJoin")
            return;
        if (PhotonNetwork.isMasterClient)
            return;
        PhotonNetwork.SetLevelPrefix(0);
        if (!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
        {
            // Adds a false default locally so the bool cast below has a value.
            PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
        }

        if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
        {
            PhotonNetwork.player.customProperties["gameStarted"] = true;
            string trackName = (string)PhotonNetwork.room.customProperties["gameTrack"];
            NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(trackName, 1, (float)PhotonNetwork.time));
        }
    }
}
