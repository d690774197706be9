/*
 * Drives one entry in a room list. It shows or hides itself depending on whether its Photon room
 * or web room can be joined, and it switches between a join label and a watch label. Clicks go to
 * RoomJoiner.Join. NetworkLobby.UseWebRooms decides which of the two room objects each check
 * reads, so the matching one must be set before CheckVisibility or fixLabel is called.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using Random = UnityEngine.Random;

public class PhotonRoomGui : MonoBehaviour
{
    private RoomInfo _room;
    private WebRoomInfo _webRoom;
    public bool started;
    public Camera cam;
    public UILabel joinMe;
    public UILabel watchMe;
    public bool isHangout = false;
    public bool isSoccer = false;
    public int playerCount;
    public int maxPlayers;
    /// <summary>
    /// Sum of vertical drag since the last press; OnPress resets it to zero.
    /// </summary>
    float dragDelta = 0;
    public string level = string.Empty;
    public string mode = string.Empty;
    public string difficulty = string.Empty;
    public string gameLogicType = string.Empty;

    public RoomInfo room
    {
        get { return _room; }
        set { _room = value; }
    }

    public WebRoomInfo WebRoom
    {
        get { return _webRoom; }
        set { _webRoom = value; }
    }

    void Start()
    {
    }

    void logFlurry()
    {
    
    
    }

    void OnDrag(Vector2 delta)
    {
        dragDelta += delta.y;
    }

    void OnPress(bool press)
    {
        if (press)
        {
            dragDelta = 0;
        }
    }

    public void CheckVisibility()
    {
        var oldState = this.gameObject.activeSelf;
        var shouldBeVisible = NetworkLobby.UseWebRooms ? webRoomIsJoinable() : roomIsJoinable();
        this.gameObject.SetActive(shouldBeVisible);
        // Only a change from hidden to shown refreshes the parent UIPanel; an entry that was
        // already visible, or that stays hidden, leaves it alone.
        if (this.gameObject.activeSelf && !oldState)
        {
            //make sure the parent panel is refreshed
            this.gameObject.GetComponentInParent<UIPanel>().Refresh();
        }

    }

    public void fixLabel()
    {
        // Hangout and soccer rooms judge fullness from playerCount and maxPlayers alone and never
        // offer the watch label.
        if (isHangout)
        {
            var isFull = playerCount >= maxPlayers;
            joinMe.gameObject.SetActive(!isFull);
            watchMe.gameObject.SetActive(false);
        }
        else if (isSoccer)
        {
            var isFull = playerCount >= maxPlayers;
            joinMe.gameObject.SetActive(!isFull);
            watchMe.gameObject.SetActive(false);
        }
        else
        {
            var isFull = false;
            // Other rooms use a "Full" custom property when it exists, so a room flagged full
            // shows the watch label even with free seats. Without that property they fall back to
            // the counts, so 6 of 6 players shows watch.
            var containsFull = NetworkLobby.UseWebRooms ? this.WebRoom.CreateOptions.CustomProperties.ContainsKey("Full") : room.customProperties.ContainsKey("Full");
            if (containsFull)
            {
                isFull = NetworkLobby.UseWebRooms ? (bool) this.WebRoom.CreateOptions.CustomProperties["Full"] : (bool)room.customProperties["Full"];
            }
            else
            {
                isFull = playerCount >= maxPlayers;
            }

            joinMe.gameObject.SetActive(!isFull);
            watchMe.gameObject.SetActive(isFull);
        }
    }

    /// <summary>
    /// A room is joinable only when its "version" equals NetworkLobby.version exactly, it has a
    /// free seat and it is not blocked.
    /// </summary>
    private bool roomIsJoinable()
    {
        if (room == null)
        {
            return false;
        }
        //  check version            
        var version = (double) room.customProperties["version"];
        
        if (version < NetworkLobby.version )
        {
            return false;
        }
        else if ( version > NetworkLobby.version) // DO NOT JOIN GREATER VERSION
        {
            return false;
        }

        //  check full
        if (room.playerCount >= room.maxPlayers)
        {
            return false;
        }

        //  if room is blocked
        if (!room.customProperties.ContainsKey("sessionIsBlocked"))
        {
            // A missing "sessionIsBlocked" key is written into the room's own properties as false,
            // so this check changes the table it reads.
            room.customProperties["sessionIsBlocked"] = false;
        }
        var blocked = (bool) room.customProperties["sessionIsBlocked"];
        if (blocked)
        {
            return false;
        }
        return true;
    }

    private bool webRoomIsJoinable()
    {
        if (WebRoom == null)
        {
            return false;
        }
        //  check version            
        var version = (double) this.WebRoom.CreateOptions.CustomProperties["version"];
        
        if (version < NetworkLobby.version )
        {
            return false;
        }
        else if ( version > NetworkLobby.version) // DO NOT JOIN GREATER VERSION
        {
            return false;
        }

        //  check full
        if (WebRoom.ActorNr >= WebRoom.CreateOptions.MaxPlayers)
        {
            return false;
        }

        //  if room is blocked
        if (!this.WebRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            this.WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }
        var blocked = (bool) this.WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (blocked)
        {
            return false;
        }
        return true;
    }

    private void OnClick()
    {
        // Clicks always join as a player; RoomJoiner may still mark the player as a watcher if its
        // seat counts show the room full.
        RoomJoiner.Join(this.room, this.WebRoom);
    }
}
