/*
 * Shows one entry in the multiplayer room list, filled from either a RoomInfo or a WebRoomInfo.
 * setRoom reads the room's custom properties into the labels and icons, and copies the room type
 * and player counts onto the PhotonRoomGui join button. Its two branches do the same work against
 * the two room shapes. Awake moves the newClient, oldClient and buy hint objects into the root's
 * "ServersHints" object, so Update copies this entry's position and scale onto them every frame. A
 * new entry starts with zero height, and Update grows it back toward the scale saved in Awake, or
 * collapses it while no room is set.
 */
using System;
using System.IO;
using UnityEngine;
 public class PhotonHostIcon : MonoBehaviour
{
public UILabel hostLabel;
    public UITextureDynamic trackIcon;
    public UITextureDynamic flagIcon;
    public UITextureDynamic modeIcon;
    public UILabel playersLabel;
    public UILabel pingLabel;
    public UILabelDynamic gameStateLabel;
    public PhotonRoomGui joinRoomButton;
    public GameObject oldClient;
    public GameObject newClient;
    public GameObject buy;
    public bool isLocal=false;
    public UITextureDynamic clubIcon;
    public UITextureDynamic proIcon;
    public UITextureDynamic footballIcon;
    public UITextureDynamic signalStrengthIcon;
    public UITextureDynamic privateIcon;


    TrackListData tracksData;
    ModeListData modes;
    DifficultyListData difficulties;
    String ipAdress;
    /// <summary>
    /// Scale the entry had when Awake ran; Update grows the entry back toward it.
    /// </summary>
    Vector3 targetScale;
    /// <summary>
    /// Last rooms passed to setRoom; Update checks the one that matches NetworkLobby.UseWebRooms to
    /// decide whether the entry is shown.
    /// </summary>
    RoomInfo currentRoom;
    WebRoomInfo currentWebRoom;
    /// <summary>
    /// Set by the first Awake, so a later call from Unity or from setRoom does nothing.
    /// </summary>
    bool inited =false;
    
    void Awake()
    {
        // setRoom can call Awake before Unity does, and this guard keeps the setup and the
        // reparenting from running twice.
        if (inited)
                return;
        inited = true;
        tracksData = TrackListData.Get();
        modes = ModeListData.Get();
        difficulties = DifficultyListData.Get();
        targetScale=transform.localScale;
        // The entry starts flat; Update scales it back up once a room is set.
        transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);

        // When the flag icon is not assigned in the inspector, a child named "iconFlag" is used
        // instead.
        if (flagIcon == null)
        flagIcon = utiles.findChildByName<UITextureDynamic>(transform, "iconFlag", false);

        newClient.SetActive(true);
        var panel=newClient.GetComponent<UIPanel>();
        if (panel)
            DestroyImmediate(panel,true);
        // The hint objects lose their UIPanel and are moved out from under this entry into the
        // root's "ServersHints" object. From here on they no longer follow the entry through the
        // hierarchy, which is why Update copies position and scale onto them.
        newClient.transform.parent=utiles.findChildByName<Transform>(transform.root, "ServersHints", false);
         oldClient.SetActive(true);
        panel=oldClient.GetComponent<UIPanel>();
        if (panel)
            DestroyImmediate(panel,true);
        oldClient.transform.parent=newClient.transform.parent;
        buy.transform.parent = newClient.transform.parent;


        panel=this.GetComponent<UIPanel>();

        if (panel)
            DestroyImmediate(panel,true);

    }

    // Use this for initialization
    void Start()
    {
    }


    public void setRoom(object obj, int index,bool newRoom)
    {
        // For a matching obj exactly one of these is non-null; any other object leaves both null,
        // so only the join-button setup and the final Update run.
        var room = obj as RoomInfo;
        var webRoom = obj as WebRoomInfo;
        // The data lists and the saved scale come from Awake and are needed below, so Awake runs
        // here if Unity has not woken the component yet.
        if (!inited)
                Awake();
        // The join button is looked up with GetComponentInChildren first, then GetComponent, and
        // is added only if both find nothing.
        if (joinRoomButton == null)
            joinRoomButton = gameObject.GetComponentInChildren<PhotonRoomGui>();
            
        if (joinRoomButton == null)
            joinRoomButton = gameObject.GetComponent<PhotonRoomGui>();
            
        if (joinRoomButton == null)
            joinRoomButton = gameObject.AddComponent<PhotonRoomGui>();	
            
        // Both room fields are overwritten on every call, so passing a RoomInfo clears any earlier
        // web room, and the reverse.
        joinRoomButton.room = currentRoom = room;
        currentWebRoom = joinRoomButton.WebRoom = webRoom;
        joinRoomButton.CheckVisibility();

        // The signal icon is hidden for RoomInfo rooms and shown for web rooms; it is toggled only
        // when its current state differs.
        if (this.signalStrengthIcon.gameObject.activeInHierarchy && room != null)
            this.signalStrengthIcon.gameObject.SetActive(false);
        else if (!this.signalStrengthIcon.gameObject.activeInHierarchy && webRoom != null)
            this.signalStrengthIcon.gameObject.SetActive(true);

        if (room != null)
        {
        //init custom data
        var name = room.customProperties["playerName"].ToString();

        this.flagIcon.File = "flags/flag_" + ConfigFile.defaultFlag;
        var flag = ConfigFile.defaultFlag;
        // Without a "Country" property, the flag stays ConfigFile.defaultFlag.
        if (room.customProperties.ContainsKey("Country"))
            flag = room.customProperties["Country"].ToString();
        this.flagIcon.File = "flags/flag_" + flag;



        var version=(double)room.customProperties["version"];

        // At most one hint shows. With a local version of 1.2 and a room version of 1.3, newClient
        // shows; with 1.3 and 1.2, oldClient shows; with equal versions, neither shows.
        newClient.SetActive((NetworkLobby.version<version));
        oldClient.SetActive((NetworkLobby.version>version));


        // The buy hint appears only for a "SoccerDrift" room while the arena is locked and the
        // versions match. In that case the join button's object is deactivated whatever the
        // version.
        bool b=room.customProperties["gameTrack"].ToString().Equals("SoccerDrift")&&!ToggleUnlockButton.SoccerArena;
        buy.SetActive(b&&!newClient.activeSelf&&!oldClient.activeSelf);
        if (b)
            joinRoomButton.gameObject.SetActive(false);
        
            hostLabel.text = name;
            gameStateLabel.TextKey = (bool)room.customProperties["gameIsPlaying"]? "Started": "Waiting";
            var track = TrackListData.GetDataOf(room.customProperties["gameTrack"].ToString());
            if (track != null)
            {
                this.trackIcon.File = track.icon;
            }

            // "Free" rooms are flagged as hangouts and "Soccer" rooms as soccer; any other
            // RoomType, or none, clears both flags.
            if (room.customProperties.ContainsKey("RoomType")&&(string)room.customProperties["RoomType"] == "Free")
            {
                joinRoomButton.isHangout = true;
            }
            else
            {
                joinRoomButton.isHangout = false;
            }

            if (room.customProperties.ContainsKey("RoomType")&&
            (string)room.customProperties["RoomType"] == "Soccer")
            {
                joinRoomButton.isSoccer=true;
            }
            else
            {
                joinRoomButton.isSoccer = false;
            }

            // Only for rooms that are neither hangout nor soccer do the "PlayersCount" and
            // "MaxPlayers" properties replace the network counts, and they must be boxed ints.
            // With playerCount 1, maxPlayers 8, PlayersCount 3 and MaxPlayers 6, the label reads
            // "3/6".
            int p = room.playerCount;
            if (!joinRoomButton.isHangout && !joinRoomButton.isSoccer && room.customProperties.ContainsKey("PlayersCount"))
            {
                p = (int)room.customProperties["PlayersCount"];
            }


            int m = room.maxPlayers;
            if (!joinRoomButton.isHangout && !joinRoomButton.isSoccer &&
            room.customProperties.ContainsKey("MaxPlayers"))
            {
                m = (int)room.customProperties["MaxPlayers"];
            }
            
            joinRoomButton.playerCount = p;
            joinRoomButton.maxPlayers = m;
            

            playersLabel.text = p + "/" + m;
            // The ping label shows the index argument passed by the caller.
            pingLabel.text=index.ToString();

            // A new entry drops back to zero height so that Update grows it in again.
            if (newRoom)
                transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);

            if (room.customProperties.ContainsKey("hasClub") && (bool)room.customProperties["hasClub"])
            {
                this.clubIcon.enabled = true;
            }
            else
            {
               this.clubIcon.enabled = false;
            }

            // privateIcon is optional. It is enabled only when "room_password" exists and is a
            // non-empty string.
            if (privateIcon != null)
            {
                if (room.customProperties.ContainsKey("room_password"))
                {
                    privateIcon.enabled = !String.IsNullOrEmpty((string)room.customProperties["room_password"]);
                }
                else
                {
                    privateIcon.enabled = false;
                }
            }

            if (room.customProperties.ContainsKey("proMode") && (bool)room.customProperties["proMode"])
            {
                this.proIcon.enabled = true;
            }
            else
            {
               this.proIcon.enabled = false;
            }

            if (room.customProperties.ContainsKey("RoomType") && (string)room.customProperties["RoomType"] == "Soccer")
            {
                this.footballIcon.enabled = true;
            }
            else
            {
                this.footballIcon.enabled = false;
            }
            // fixLabel runs only after every flag and count has been set on the button.
            joinRoomButton.fixLabel();

        }
        // Same steps as the RoomInfo branch, read from CreateOptions.CustomProperties. The player
        // count starts from ActorNr and the maximum from CreateOptions.MaxPlayers, and the signal
        // icon is set at the end.
        if (webRoom != null)
        {
        //init custom data
        var name = webRoom.CreateOptions.CustomProperties["playerName"].ToString();

        this.flagIcon.File = "flags/flag_" + ConfigFile.defaultFlag;
        var flag = ConfigFile.defaultFlag;
        if (webRoom.CreateOptions.CustomProperties.ContainsKey("Country"))
            flag = webRoom.CreateOptions.CustomProperties["Country"].ToString();
        this.flagIcon.File = "flags/flag_" + flag;


        var version = (double)webRoom.CreateOptions.CustomProperties["version"];

        newClient.SetActive((NetworkLobby.version < version));
        oldClient.SetActive((NetworkLobby.version > version));

        bool b = webRoom.CreateOptions.CustomProperties["gameTrack"].ToString().Equals("SoccerDrift") && !ToggleUnlockButton.SoccerArena;
        buy.SetActive(b && !newClient.activeSelf && !oldClient.activeSelf);
        if (b)
            joinRoomButton.gameObject.SetActive(false);

        hostLabel.text = name;
            gameStateLabel.TextKey = (bool)webRoom.CreateOptions.CustomProperties["gameIsPlaying"] ? "Started" : "Waiting";
        var track = TrackListData.GetDataOf(webRoom.CreateOptions.CustomProperties["gameTrack"].ToString());
        if (track != null)
        {
            this.trackIcon.File = track.icon;
        }

            if (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Free")
            {
                joinRoomButton.isHangout = true;
            }
            else
            {
                joinRoomButton.isHangout = false;
            }

            if (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") &&
            (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Soccer")
            {
                joinRoomButton.isSoccer = true;
            }
            else
            {
                joinRoomButton.isSoccer = false;
            }

            int p = webRoom.ActorNr;
            if (!joinRoomButton.isHangout && !joinRoomButton.isSoccer && webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount"))
            {
                p = (int)webRoom.CreateOptions.CustomProperties["PlayersCount"];
            }


            int m = webRoom.CreateOptions.MaxPlayers;
            if (!joinRoomButton.isHangout && !joinRoomButton.isSoccer &&
            webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers"))
            {
                m = (int)webRoom.CreateOptions.CustomProperties["MaxPlayers"];
            }

            joinRoomButton.playerCount = p;
            joinRoomButton.maxPlayers = m;


            playersLabel.text = p + "/" + m;
            pingLabel.text = index.ToString();

            if (newRoom)
                transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);

            if (webRoom.CreateOptions.CustomProperties.ContainsKey("hasClub") && (bool)webRoom.CreateOptions.CustomProperties["hasClub"])
            {
                this.clubIcon.enabled = true;
            }
            else
            {
               this.clubIcon.enabled = false;
            }

            if (privateIcon != null)
            {
                if (webRoom.CreateOptions.CustomProperties.ContainsKey("room_password"))
                {
                    privateIcon.enabled = !String.IsNullOrEmpty((string)webRoom.CreateOptions.CustomProperties["room_password"]);
                }
                else
                {
                    privateIcon.enabled = false;
                }
            }

            if (webRoom.CreateOptions.CustomProperties.ContainsKey("proMode") && (bool)webRoom.CreateOptions.CustomProperties["proMode"])
            {
                this.proIcon.enabled = true;
            }
            else
            {
               this.proIcon.enabled = false;
            }

            if (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Soccer")
            {
                this.footballIcon.enabled = true;
            }
            else
            {
                this.footballIcon.enabled = false;
            }
            joinRoomButton.fixLabel();

            // The signal texture name is "signalStrength" followed by the strength that
            // NetworkLobby reports for the room's region code.
            var strength = NetworkLobby.GetSignalStrength(webRoom.GetRegionCodeStr());
            this.signalStrengthIcon.File = "signalStrength" + strength;
        }

        // Calling Update directly places and scales the detached hints at once, instead of on the
        // next frame.
        Update();
    }
    void OnSelectItem()
    {

    }
    void OnUnSelectItem()
    {

    }


    void Update()
    {
        // Which room counts depends on NetworkLobby.UseWebRooms, so a room of the other kind
        // leaves the entry collapsed and its hints hidden.
        bool show = NetworkLobby.UseWebRooms ? currentWebRoom != null : currentRoom != null;
        if (!show)
        {
            transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
            newClient.SetActive(false);
            oldClient.SetActive(false);
            buy.SetActive(false);
        }
        else
        {
            // MoveTowards moves the scale vector by at most Time.deltaTime per frame, which is one
            // unit per second. Growing from a y of 0 to a target y of 1 takes about one second.
            transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, Time.deltaTime);
            // The detached hints copy the world position and the local scale so they stay lined up
            // with the entry while it grows.
            newClient.transform.position = transform.position;
            oldClient.transform.position = transform.position;
            buy.transform.position = transform.position;

            newClient.transform.localScale = transform.localScale;
            oldClient.transform.localScale = transform.localScale;
            buy.transform.localScale = transform.localScale;
        }
    }



    void BuyArena()
    {
        // Does nothing once the arena is unlocked.
        if (ToggleUnlockButton.SoccerArena)
            return;
        // The handler is attached before the purchase request is made, and OnBuyArenaSucceed
        // removes it again.
        ToggleUnlockButton.OnInAppVerificationComplete += OnBuyArenaSucceed;
        ToggleUnlockButton.Instance.OnArenaBuy(InAppProducts.SoccerArenaInApp);
    }

    void OnBuyArenaSucceed()
    {
        Debug.Log("OnBuyArenaSucceed");
        // Removing the handler here gives each BuyArena call at most one callback; the buy hint
        // then hides if the arena is now unlocked.
        ToggleUnlockButton.OnInAppVerificationComplete -= OnBuyArenaSucceed;
        buy.SetActive(!ToggleUnlockButton.SoccerArena);
    }
}
