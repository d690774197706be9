/*
 * Joins a multiplayer room picked from either the Photon lobby list or the web room list. Join
 * creates a throwaway object, and join reads the room's type and seat counts. An optional password
 * prompt pauses the flow. lobbyJoin or webLobbyJoin then refuse rooms that are older, newer, full
 * or blocked before starting a coroutine. That coroutine reconnects, waits for the lobby and asks
 * InAppRecieptManager for a token; TakeTheToken fills in the player's properties and joins the
 * room by name. NetworkLobby.UseWebRooms is read again at each of these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Each Join call makes its own GameObject with this component. It keeps the room state across the
/// password prompt and the token callback, and it destroys itself in TakeTheToken,
/// OnPasswordCancel or when a check refuses the room.
/// </summary>
public class RoomJoiner : MonoBehaviour
{
    internal RoomInfo room;
    internal WebRoomInfo webRoom;
    /// <summary>
    /// Set only by the caller; forces watcher status in TakeTheToken even in rooms with free seats.
    /// </summary>
    internal bool joinAsWatcher;
    internal bool isHangout = false;
    internal bool isSoccer = false;
    /// <summary>
    /// playerCount and maxPlayers feed only the watcher decision in TakeTheToken; the lobby checks
    /// use the room's own counts.
    /// </summary>
    internal int playerCount;
    internal int maxPlayers;
    /// <summary>
    /// Set when a token is requested and cleared when the reply arrives, so a restarted join
    /// coroutine does not ask twice.
    /// </summary>
    private bool tokenRequested;

    public static void Join(RoomInfo room, WebRoomInfo webRoom, bool joinAsWatcher = false)
    {
        // Each call gets a fresh object, so no state carries over from one join to the next.
        var roomJoinerGameObject = new GameObject("RoomJoiner");
        var roomJoiner = roomJoinerGameObject.AddComponent<RoomJoiner>();
        roomJoiner.join(room, webRoom, joinAsWatcher);
    }

    /// <summary>
    /// Copies the arguments, then derives room type and seat counts from whichever room is
    /// non-null, with the Photon room taking precedence.
    /// </summary>
    private void join(RoomInfo room, WebRoomInfo webRoom, bool joinAsWatcher = false)
    {
        this.room = room;
        this.webRoom = webRoom;
        this.joinAsWatcher = joinAsWatcher;
        if (this.room != null)
        {
            // RoomType "Free" marks a hangout and "Soccer" a soccer room; any other value, or
            // none, clears both flags.
            if (((Dictionary<object, object>) this.room.customProperties).ContainsKey("RoomType") &&
                (string) ((Dictionary<object, object>) this.room.customProperties)["RoomType"] ==
                "Free")
            {
                this.isHangout = true;
            }
            else
            {
                this.isHangout = false;
            }

            if (((Dictionary<object, object>) this.room.customProperties).ContainsKey("RoomType") &&
                (string) ((Dictionary<object, object>) this.room.customProperties)["RoomType"] ==
                "Soccer")
            {
                this.isSoccer = true;
            }
            else
            {
                this.isSoccer = false;
            }

            this.playerCount = this.room.playerCount;
            // Only rooms that are neither hangout nor soccer may override the counts from custom
            // properties. A room reporting 4 of 8 with PlayersCount 6 and MaxPlayers 6 is
            // therefore taken as full.
            if (!this.isHangout && !this.isSoccer &&
                ((Dictionary<object, object>) this.room.customProperties).ContainsKey("PlayersCount"))
            {
                this.playerCount = (int) ((Dictionary<object, object>) this.room.customProperties)["PlayersCount"];
            }

            this.maxPlayers = this.room.maxPlayers;
            if (!this.isHangout & !this.isSoccer &&
                ((Dictionary<object, object>) this.room.customProperties).ContainsKey("MaxPlayers"))
            {
                this.maxPlayers = (int) ((Dictionary<object, object>) this.room.customProperties)["MaxPlayers"];
            }
        }
        else if (this.webRoom != null)
        {
            if (this.webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") &&
                (string) this.webRoom.CreateOptions.CustomProperties["RoomType"] ==
                "Free")
            {
                this.isHangout = true;
            }
            else
            {
                this.isHangout = false;
            }

            if (this.webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") &&
                (string) this.webRoom.CreateOptions.CustomProperties["RoomType"] ==
                "Soccer")
            {
                this.isSoccer = true;
            }
            else
            {
                this.isSoccer = false;
            }

            // Web rooms use ActorNr as the player count before any custom override.
            this.playerCount = webRoom.ActorNr;
            if (!this.isHangout & !this.isSoccer &&
                this.webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount"))
            {
                this.playerCount = (int) this.webRoom.CreateOptions.CustomProperties["PlayersCount"];
            }

            this.maxPlayers = this.webRoom.CreateOptions.MaxPlayers;
            if (!this.isHangout & !this.isSoccer &&
                this.webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers"))
            {
                this.maxPlayers = (int) this.webRoom.CreateOptions.CustomProperties["MaxPlayers"];
            }
        }
        // Password rooms stop here and wait for OnPasswordSubmit; the lobby checks run only after
        // the right password is given.
        if (NetworkLobby.IsRoomPasswordProtected(this.room, this.webRoom))
        {
            var guimsg = GuiManager.ShowEnterPasswordMessage(this.gameObject);
            return;
        }
        if (NetworkLobby.UseWebRooms)
        {
            webLobbyJoin();
        }
        else
        {
            lobbyJoin();
        }
    }

    /// <summary>
    /// Refuses the room with a message and destroys this object in three cases: its version differs
    /// from NetworkLobby.version in either direction, it has no free seat, or it is blocked.
    /// </summary>
    private void lobbyJoin()
    {
        if (this.room == null)
        {
            Debug.LogError("null room");
            return;
        }
        //  check version            
        var version = (double) this.room.customProperties["version"];
        // An exact match is needed: a room at 1.1 while the client is 1.2 shows the old-version
        // message, and a room at 1.3 shows the update message.
        if (version < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            Destroy(this.gameObject);
            return;
        }
        else if (version > NetworkLobby.version) // DO NOT JOIN GREATER VERSION
        {
            GuiManager.ShowUpdateToJoin();
            Destroy(this.gameObject);
            return;
        }
        //  check full
        if (this.room.playerCount >= this.room.maxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            Destroy(this.gameObject);
            return;
        }

        //  if room is blocked
        if (!this.room.customProperties.ContainsKey("sessionIsBlocked"))
        {
            // A missing "sessionIsBlocked" key is stored as false in the room's properties before
            // being read.
            this.room.customProperties["sessionIsBlocked"] = false;
        }
        var blocked = (bool) this.room.customProperties["sessionIsBlocked"];
        if (blocked)
        {
           GuiManager.ShowLessThanTwoMinutesLeft();
            Destroy(this.gameObject);
            return;
        }

        // Stopping by name first means a second call, such as after a retried password, restarts
        // the join coroutine instead of running it twice.
        StopCoroutine("join");
        StartCoroutine("join");
    }

    private void webLobbyJoin()
    {
        if (this.webRoom == null)
        {
            Debug.LogError("null custom_room");
            return;
        }
        //  check version            
        var version = (double) this.webRoom.CreateOptions.CustomProperties["version"];
        if (version < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            Destroy(this.gameObject);
            return;
        }
        else if (version > NetworkLobby.version) // DO NOT JOIN GREATER VERSION
        {
            GuiManager.ShowUpdateToJoin();
            Destroy(this.gameObject);
            return;
        }
        //  check full
        if (this.webRoom.ActorNr >= this.webRoom.CreateOptions.MaxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            Destroy(this.gameObject);
            return;
        }

        //  if custom_room is blocked
        if (!this.webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            this.webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }
        var blocked = (bool) this.webRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (blocked)
        {
            GuiManager.ShowLessThanTwoMinutesLeft();
            Destroy(this.gameObject);
            return;
        }

        StopCoroutine("webJoin");
        StartCoroutine("webJoin");
    }

    /// <summary>
    /// A wrong password shows a message and keeps this object alive, so another password can be
    /// submitted; a right one runs the same checks as an unprotected room.
    /// </summary>
    private void OnPasswordSubmit(string password)
    {
        if (NetworkLobby.IsRoomPasswordEquals(this.room, this.webRoom, password))
        {
            if (NetworkLobby.UseWebRooms)
            {
                webLobbyJoin();
            }
            else
            {
                lobbyJoin();
            }
        }
        else
        {
            GuiManager.ShowWrongPasswordMessage();
        }
    }

    private void OnPasswordCancel(string password)
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Leaves any current room and waits until the region search ends. It then reconnects and polls
    /// every 0.2 s, first until connected and then until in the lobby.
    /// </summary>
    private IEnumerator join()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        NetworkLobby.Connect();

        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();
        // A token is requested only while the room's own counts still show a free seat. The reply
        // is routed to TakeTheToken on this object, and tokenRequested blocks a second request.
        if (this.room.playerCount < this.room.maxPlayers)
        {
            //  go ahead
            logFlurry();
            NetworkLobby.Instance.state = "DoConnect";
            if (!this.tokenRequested)
            {
                var extraData = string.Empty;
                this.tokenRequested = true;
                InAppRecieptManager.GiveMeToken(this.gameObject, "TakeTheToken", extraData);
            }
        }
    }

    private IEnumerator webJoin()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        // Unlike join, this connects to the web room's own region and does not wait for a region
        // search.
        NetworkLobby.Connect(this.webRoom.GetRegionCodeStr());

        // Uses the stored name, or "guest" plus a number from 0 to 998 when none is stored.
        string name = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
        PhotonNetwork.playerName = name;

        //  誰でも入ってきていい時はいる
        PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;

        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();
        
        if (this.webRoom.ActorNr < this.webRoom.CreateOptions.MaxPlayers)
        {
            logFlurry();
            NetworkLobby.Instance.state = "DoConnect";
            if (!this.tokenRequested)
            {
                var extraData = string.Empty;
                this.tokenRequested = true;
                InAppRecieptManager.GiveMeToken(this.gameObject, "TakeTheToken", extraData);
            }
        }
    }


    /// <summary>
    /// Runs when the token reply arrives. A reply without an error, or any reply while
    /// ConfigFile.underDebugging is set, leads to a join; every other reply shows the offline
    /// message. This object is destroyed at the end either way.
    /// </summary>
    public void TakeTheToken(TokenReply tokenReply)
    {
        this.tokenRequested = false;
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            Debug.Log("TakeTheToken : token received");
            
            var name = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
            PhotonNetwork.playerName = name;

            //  誰でも入ってきていい時はいる
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;

            //  tokenを返してきていい時はセッションデータ
            var customProperty = new ExitGames.Client.Photon.Hashtable();
            // Session flags and the car choice go out through SetCustomProperties; the ID, rank,
            // bundle and club entries below are written straight into the local property table
            // instead.
            customProperty["SessionToken"] = tokenReply.Token;
            customProperty["SessionVip"] = tokenReply.Vip;
            customProperty["SessionSandKing"] = tokenReply.SandKing;
            customProperty["SessionBeast"] = tokenReply.Beast;
            customProperty["SessionClubCar"] = tokenReply.ClubCar;
            customProperty["CarID"] = CarInformations.GetSelectedCarID();
            customProperty["platform"] = NetworkLobby.DevicePlatform;
            PhotonNetwork.player.SetCustomProperties(customProperty);

            PhotonNetwork.player.customProperties["ID"] = (string) ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = (string) GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
            {
                PhotonNetwork.player.customProperties["clubID"] = (string) DriftClubManager.instance.joinedClub.club_info.name;
            }

            // Only hangouts are exempt here, so soccer rooms count. A room that is neither, at 8
            // of 8 after custom overrides, joins as a watcher with score -1.
            if (!this.isHangout && this.playerCount >= this.maxPlayers)
            {
                PhotonNetwork.player.customProperties["watcher"] = true;
                PhotonNetwork.player.customProperties["score"] = -1;
            }

            if (this.joinAsWatcher)
            {
                PhotonNetwork.player.customProperties["watcher"] = true;
                PhotonNetwork.player.customProperties["score"] = -1;
            }

            // NetworkLobby.WebRoom takes this join's web room, which on the lobby path may be
            // null.
            var roomName = NetworkLobby.UseWebRooms ? this.webRoom.GameId : this.room.name;
            NetworkLobby.WebRoom = this.webRoom;
            PhotonNetwork.JoinRoom(roomName);
            GuiManager.PushGui("photon_multiplayer_players", "photon_multiplayer_menu");
        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
        Destroy(this.gameObject);
    }

    void logFlurry()
    {
    }
}
