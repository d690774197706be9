/*
 * Drives one chat row: setChatMessage renders a ChatMessage into a left-to-right or right-to-left
 * layout, chosen by whether the text is Arabic, sizes the background to the measured line count
 * and shows the per-message buttons. Update re-runs fix every 30 seconds so the elapsed-time label
 * stays current against lobby or inbox server time. The action handlers open GuiManager dialogs
 * with this GameObject, and the _Do...OK, OnOK and OnCancel methods carry out what was confirmed.
 * Joining runs through UpdateRoom, which finds the sender's room, then DoJoin, _DoJoinOK, the join
 * coroutine and finally TakeTheToken, which sets player properties and joins.
 */
using System;
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class ChatIcon : MonoBehaviour
{
    /// <summary>
    /// One set of widgets per text direction; Currect keeps exactly one set visible.
    /// </summary>
    [Serializable]
    public class LangeGuiItems
    {
        public GameObject messageOut;
        public GameObject messageIn;
        public GameObject messageOptions;
        public GameObject report;
        public GameObject invite;
        public GameObject join;
        public GameObject mute;
        public GameObject pm;
        public UILabel messageName;
        public UILabel messageText;
        public UILabel messageTime;
        /// <summary>
        /// Shows or hides the bubble, labels, mute and PM parts to match active, but hides options,
        /// report, invite and join in either case; setChatMessage turns those back on per message.
        /// invite, join, mute and pm may be unassigned, hence their null checks.
        /// </summary>
        public void SetActive(bool active)
        {
            if (messageOut.activeSelf != active)
            {
                messageOut.SetActive(active);
            }
            if (messageIn.activeSelf != active)
            {
                messageIn.SetActive(active);
            }
            if (messageOptions.activeSelf)
            {
                messageOptions.SetActive(false);
            }
            if (report.activeSelf)
            {
                report.SetActive(false);
            }
            if (invite && invite.activeSelf)
            {
                invite.SetActive(false);
            }
            if (join && join.activeSelf)
            {
                join.SetActive(false);
            }
            if(mute)
                mute.SetActive(active);
            if(pm)
                pm.SetActive(active);

            messageName.gameObject.SetActive(active);
            messageText.gameObject.SetActive(active);
            messageTime.gameObject.SetActive(active);
        }
    }
    private ChatIcon.LangeGuiItems currect;

    public ChatIcon.LangeGuiItems LeftToRight = new ChatIcon.LangeGuiItems();
    public ChatIcon.LangeGuiItems RightToLeft = new ChatIcon.LangeGuiItems();
    public Color msgOutColor = Color.green;
    public Color msgInColor = Color.white;
    /// <summary>
    /// Switching layout activates the chosen set and deactivates the other; assigning the current
    /// set again is a no-op, so its buttons are not reset.
    /// </summary>
    public ChatIcon.LangeGuiItems Currect
    {
        get
        {
            // Defaults to LeftToRight on first read, going through the setter so the other set is
            // hidden.
            if (currect == null)
            {
                Currect = LeftToRight;
            }
            return currect;

        }
        set
        {
            if (currect == value)
            {
                return;
            }
            LeftToRight.SetActive(LeftToRight == value);
            RightToLeft.SetActive(RightToLeft == value);
            currect = value;
        }
    }
    public GameObject backImage;
    /// <summary>
    /// Captured once in Awake from the row's initial transforms: the full row scale and the
    /// background's base scale; the row is then collapsed to zero height until a message is set.
    /// </summary>
    private Vector3 targetScale, imageScale;
    private Vector3 targetPosition;
    public float backborder = 0.01f;
    public float linesCount = 1;
    private bool inited;
    public ChatMessage currentChatMessage;

    void Awake()
    {
        // setChatMessage can call Awake before Unity does, so the flag stops the scales from being
        // captured again after the row has already been collapsed or resized.
        if (inited)
        {
            return;
        }
        inited = true;
        targetScale = transform.localScale;
        imageScale = backImage.transform.localScale;
        targetPosition = transform.localPosition;
        transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
        Currect = LeftToRight;
    }
    void Start()
    {
    }
    /// <summary>
    /// A click on the row closes the options popup of the visible layout.
    /// </summary>
    void OnClick()
    {
        Currect.messageOptions.GetComponent<ChatOptions>().Popup.SetActive(false);
    }

    /// <summary>
    /// Returns the age as one rounded unit, largest unit first, or empty when it is under a minute,
    /// including when serverTime is behind the message time. Example: 7200 s skips year, 30-day
    /// month and day, then 7200 / 3600 = 2 gives "2 h". The year chunk is 360 days (12 × 30).
    /// </summary>
    string time_elapsed_string(long seconds, long serverTime)
    {
        long timeElapsed = serverTime - seconds;
        if (timeElapsed < 1)
        {
            return string.Empty;
        }
        //Array of time period chunks
        long[] chunks =  {
            31104000, //year
            2592000,  // 30 days month
            86400,    //day
            3600,     //hour
            60,       //minute
            1         //second 
        };
        string[] names = { "Y", "M", "D", "h", "m", "s" };

        if (timeElapsed < 60L)
        {
            return string.Empty;
        }
        for (int i = 0; i < chunks.Length; i++)
        {
            float rawRes = timeElapsed / chunks[i];
            if (rawRes >= 1)
            {
                int timeCount = Mathf.RoundToInt(rawRes);
                return timeCount + " " + names[i];
            }
        }
        return " not sure ";
    }

    public bool isPM;
    int index;
    bool newMessage;

    /// <summary>
    /// Fills the row for chatMessage, or collapses it to zero height when null. index and
    /// newMessage are stored; the options popup is set up for the message and hidden at the end,
    /// then fix refreshes the time label.
    /// </summary>
    public void setChatMessage(ChatMessage chatMessage, int index, bool newMessage = false)
    {
        if (!inited)
        {
            Awake();
        }
        currentChatMessage = chatMessage;
        string me_id = ConfigFile.UserId;
        // For one bundle identifier the local id carries a fixed suffix; every SenderId comparison
        // below uses this suffixed id.
        if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
        {
            me_id += "_#$_com.norvotor.driftwars";
        }

        if (chatMessage != null)
        {
            this.index = index;
            this.newMessage = newMessage;
            // The Arabic test on the raw text picks the layout; only the right-to-left set turns
            // on Arabic fixing for its message label, while the name label's fixing is always off.
            if (utiles.IsArabic(chatMessage.Message))
            {
                Currect = RightToLeft;
                Currect.messageText.mFixArabic = true;
            }
            else
            {
                Currect = LeftToRight;
            }

            Currect.messageName.mFixArabic = false;
            Currect.messageName.text = utiles.ToArabic(chatMessage.SenderName);
            //Message

            string msg1 = chatMessage.Message.Trim();

            // In the short view the text is cut before it is split: Arabic text beyond 25
            // characters and other text beyond 50, then " ... " is appended, so a 60-character
            // line keeps 50 characters plus the marker. Non-Arabic rows also move the name label
            // to x 0.1, against -0.625 in the full view.
            if (ChatView.instance != null && ChatView.instance.showShortMessage)
            {
                if (utiles.IsArabic(chatMessage.Message))
                {
                    if (msg1.Length > 25)
                    {
                        msg1 = msg1.Remove(25, msg1.Length - 25);
                        msg1 += " ... ";
                    }
                }
                else
                {
                    if (msg1.Length > 50)
                    {
                        msg1 = msg1.Remove(50, msg1.Length - 50);
                        msg1 += " ... ";
                    }
                    Vector3 newPos = Currect.messageName.transform.localPosition;
                    newPos.x = 0.1f;
                    Currect.messageName.transform.localPosition = newPos;
                }
            }
            else if (ChatView.instance != null)
            {
                if (!utiles.IsArabic(chatMessage.Message))
                {
                    Vector3 newPos = Currect.messageName.transform.localPosition;
                    newPos.x = -0.625f;
                    Currect.messageName.transform.localPosition = newPos;
                }
            }

            // Carriage returns become newlines, then the text is split at the first newline: the
            // head goes into senderName and the rest is the body, so "A\nhi there" gives "A" and
            // "hi there". Without a newline the whole text is the head and the body is empty.
            msg1 = msg1.Replace("\r", "\n");
            int ind = msg1.IndexOf("\n");
            string senderName = string.Empty;

            if (ind >= 0)
            {
                senderName = msg1.Substring(0, ind);
                msg1 = msg1.Remove(0, ind+1);
            }
            else
            {
                senderName = msg1;
                msg1 = string.Empty;
            }

            // Join rows show the text refreshed by RefreshJoinMessage in place of the name line;
            // otherwise the head is joined to the sender name, before it for right-to-left and
            // after it for left-to-right.
            if (chatMessage.Type == ChatMessage.ChatMessageType.Join)
            {
                currentChatMessage.RefreshJoinMessage(false,PhotonNetwork.room != null);

                Currect.messageName.text = currentChatMessage.Message;
            }
            else if (Currect == RightToLeft)
            {
                Currect.messageName.text = "[#FFFFF]" + utiles.ToArabic(senderName) + " : [-]" + Currect.messageName.text;
            }
            else
            {
                Currect.messageName.text += "[#FFFFF] : " + senderName;
            }

            // One-line height is measured with a single character; the real text's height divided
            // by it, plus 0.5, gives the line count, so a text twice that height gives 2.5. An
            // empty body uses 0.7.
            Currect.messageText.text = "w";

            float firstLineSize = Currect.messageText.relativeSize.y;

            Currect.messageText.text = msg1;
            linesCount = (float)Currect.messageText.relativeSize.y / firstLineSize + 0.5f;
            if (string.IsNullOrEmpty(msg1))
            {
                linesCount = 0.7f;
            }

            if (chatMessage.TimeInSeconds == null)
            {
                Currect.messageTime.text = string.Empty;
            }
            else
            {
                SetElapsedTime(chatMessage);
            }
            // messageOut shows only on the local user's own messages, and that state also picks
            // the name colour and sets messageIn to the opposite state below.
            Currect.messageOut.SetActive(chatMessage.SenderId == me_id);
            Currect.messageName.color = Currect.messageOut.activeSelf ? msgOutColor : msgInColor;
            Currect.report.SetActive(false);
            if (Currect.mute)
            {
                // Mute and PM appear only on other senders' rows, and only when a ChatView exists
                // and enables them.
                currect.mute.SetActive((chatMessage.SenderId != me_id) && ChatView.instance && ChatView.instance.ShowMuteButton);
            }
            if (Currect.pm)
            {
                currect.pm.SetActive((chatMessage.SenderId != me_id) && ChatView.instance && ChatView.instance.ShowPMButton);
            }
            // Join rows never offer invite and leave the join button to UpdateRoom; other rows
            // offer invite only in the full view, for other senders, when ChatView allows it, and
            // hide join.
            if (chatMessage.Type == ChatMessage.ChatMessageType.Join)
            {
                if (Currect.invite)
                {
                    Currect.invite.SetActive(false);
                }
                UpdateRoom();
            }
            else
            {
                if (Currect.invite)
                {
                    Currect.invite.SetActive(ChatView.instance && ChatView.instance.ShowInviteButton && !ChatView.instance.showShortMessage && chatMessage.SenderId != me_id);
                }
                if (Currect.join)
                {
                    Currect.join.SetActive(false);
                }
            }
            Currect.messageIn.SetActive(!Currect.messageOut.activeSelf);
            if (newMessage)
            {
                transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
            }
            // The row returns to its captured full scale, undoing the zero-height collapse from
            // Awake or from a null message.
            transform.localScale = targetScale;

            Vector3 newScale = imageScale;
            // Background height grows with the line count around a fixed border: with base y 0.11
            // and border 0.01, 2.5 lines give (0.11 - 0.01) × 2.5 × 0.7 + 0.01 = 0.185, and the
            // name label goes to 0.185 × 0.5 - 0.03 = 0.0625, near the top edge.
            newScale.y = (imageScale.y - backborder) * linesCount * 0.7f + backborder;
            backImage.transform.localScale = newScale;

            Vector3 textPos = Currect.messageName.transform.localPosition;
            textPos.y = newScale.y * 0.5f - 0.03f;
            Currect.messageName.transform.localPosition = textPos;

            // MarkAsChanged makes the widget rebuild with its new scale.
            backImage.GetComponent<UIWidget>().MarkAsChanged();

            // After sizing, the public linesCount is adjusted: multiplied by 1.01 for a non-empty
            // body, or set to 0.6 for an empty one.
            if (!string.IsNullOrEmpty(msg1))
            {
                linesCount *= 1.01f;
            }
            else
            {
                linesCount = 0.6f;
            }
        }
        else
        {
            // A null message hides the row by giving it zero height and skips the options setup
            // and the time refresh.
            transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
            return;
        }
        // The options component is marked as not showing and given the message before
        // HideMessageOptions sends it Hide.
        Currect.messageOptions.GetComponent<ChatOptions>().isShowing = false;
    
        if (currentChatMessage != null)
        {
            Currect.messageOptions.GetComponent<ChatOptions>().Setup(currentChatMessage);
        }

        HideMessageOptions();
        fix();
    }

    private void OnSelectItem()
    {
    }
    private void OnUnSelectItem()
    {
    }
    private float updateTime;
    // Update is called once per frame
    void Update()
    {
        // Runs fix at most once every 30 seconds; updateTime starts at zero, so the first frame
        // refreshes at once.
        updateTime -= Time.deltaTime;
        if (updateTime > 0f)
        {
            return;
        }
       
        updateTime = 30f;
        fix();
    }

    /// <summary>
    /// Rows without a message stay collapsed; otherwise only the elapsed-time label is refreshed.
    /// </summary>
    private void fix()
    {
        if (currentChatMessage == null)
        {
            transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
        }
        else
        {
            SetElapsedTime(currentChatMessage);
        }
    }

    private void SetElapsedTime(ChatMessage chatMessage)
    {
        if (chatMessage.TimeInSeconds == null)
        {
            Currect.messageTime.text = string.Empty;
        }
        else
        {
            // PM rows measure age against inbox server time and all other rows against lobby
            // server time; TimeInSeconds is converted to long first.
            long serverTime = NetworkLobby.ServerTimeSeconds;
            if (isPM)
            {
                serverTime = InboxManager.ServerTimeInSeconds;
            }

            string elapsedTime = time_elapsed_string(System.Convert.ToInt64(chatMessage.TimeInSeconds), serverTime);
          
            // An empty result, meaning under a minute old, shows the label's localized default, or
            // "Now" when it has no LocalizeContainer, with Arabic fixing turned on for that text.
            if (elapsedTime.Length > 0)
            {
                Currect.messageTime.mFixArabic = false;
                Currect.messageTime.text = elapsedTime;
            }
            else
            {
                Currect.messageTime.mFixArabic = true;
                LocalizeContainer time_text = Currect.messageTime.GetComponent<LocalizeContainer>();
                if (time_text)
                {
                    Currect.messageTime.text = time_text.DefaultValue();
                }
                else
                {
                    Currect.messageTime.text = "Now";
                }
            }
        }
    }

    public void HideMessageOptions()
    {
       // Sent as a Unity message with DontRequireReceiver, so an options object without a Hide
       // handler raises no error.
       Currect.messageOptions.gameObject.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
    }

    void DoReport()
    {
        GuiManager.PushGui(GuiManager.ShowReportMessage(this.gameObject));

    }
    void DoMute()
    {
        GuiManager.ShowMuteMessage(this.gameObject, currentChatMessage.SenderName);
    }

    /// <summary>
    /// Mute and report confirmations act on whatever message the row shows at confirm time, unlike
    /// invite, which uses the message captured in DoInvite.
    /// </summary>
    void _DoMuteOK()
    {
        if (currentChatMessage != null)
        {
            ChatManager.Instance.DoMute(currentChatMessage.SenderId);
        }
    }

    void DoPM()
    {
        // A PM to a friend marked as blocked stops with a notice; otherwise the message is stored
        // in privateMsg for OnOK.
        IMResponeFriend friend = InboxManager.instance.GetFriendById(currentChatMessage.SenderId);
        if (friend != null && friend.isBlocked)
        {
            GuiManager.ShowUserIsBlockedMessage(this.gameObject, currentChatMessage.SenderName);
            return;
        }
        privateMsg = currentChatMessage;
        GuiManager.PushGui(GuiManager.ShowPrivateMessage(this.gameObject, "", privateMsg.SenderName));
    }
    /// <summary>
    /// Static, so it is shared by every row: OnOK on any row sends to the sender last chosen in
    /// DoPM, and both OnOK and OnCancel clear it.
    /// </summary>
    static ChatMessage privateMsg = null;

    void OnOK(string msg)
    {
        if (privateMsg != null)
        {
            InboxManager.instance.SendIMessage(privateMsg.SenderId, privateMsg.SenderName, msg);
        }
        privateMsg = null;
        // The dialog is popped whether or not a message was pending.
        GuiManager.Pop();
    }

    void OnCancel()
    {
        privateMsg = null;
        GuiManager.Pop();
    }
    void DoInvite()
    {
        // The message is captured when the invite dialog opens, so _DoInviteOK still targets that
        // sender if the row is refilled in the meantime.
        ownerOfMessage = currentChatMessage;
        GuiManager.ShowInviteMessage(this.gameObject, currentChatMessage.SenderName);
    }
    private ChatMessage ownerOfMessage;


    void _DoReportOK()
    {
        if (currentChatMessage != null)
        {
            ChatManager.Instance.DoReport(currentChatMessage.SenderId, currentChatMessage.Message);
        }
    }
    void _DoInviteOK()
    {
        if (ownerOfMessage != null)
        {
            ChatManager.Instance.DoInvite(ownerOfMessage.SenderId, ownerOfMessage.SenderName);
        }
    }

    void DoJoin()
    {
        // UpdateRoom resets Room and WebRoom on every call, so the target is copied here before
        // any dialog opens. Soccer rooms need the unlocked arena, password rooms go straight to
        // RoomJoiner, and all other rooms ask for confirmation.
        roomToJoin = Room;
        webRoomToJoin = WebRoom;
        if (NetworkLobby.IsRoomSoccer(Room, WebRoom) && !ToggleUnlockButton.SoccerArena)
        {
            GuiManager.ShowYouDontHaveSoccerArena();
            return;
        }
        if (NetworkLobby.IsRoomPasswordProtected(Room, WebRoom))
        {
            RoomJoiner.Join(Room, WebRoom);
            return;
        }
        GuiManager.ShowJoinMessage(this.gameObject, currentChatMessage.SenderName);
    }
    void _DoJoinOK()
    {
        // Only the field for the active room mode is checked; a null target or an empty room name
        // or game id shows the cannot-find notice instead of joining.
        bool roomNull = NetworkLobby.UseWebRooms ? webRoomToJoin == null || string.IsNullOrEmpty(webRoomToJoin.GameId) : roomToJoin == null || string.IsNullOrEmpty(roomToJoin.name);
        if (roomNull)
        {
            GuiManager.CannotFindRoom();
            return;
        }

        // Both calls use the string form, so stopping by name first leaves only one join coroutine
        // running.
        StopCoroutine("join");
        StartCoroutine("join");
    }
    IEnumerator join()
    {
        // Leaves any current room, waits out a region search, reconnects (web rooms to their own
        // region code), then polls every 0.2 s until connected and then until the lobby is joined.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }
        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.Connect(webRoomToJoin.GetRegionCodeStr());
        }
        else
        {
            NetworkLobby.Connect();
        }
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();

        // Capacity is checked against the counts captured when UpdateRoom ran, not fresh ones; a
        // full room ends the coroutine without joining.
        int playerCount = NetworkLobby.UseWebRooms ? webRoomToJoin.ActorNr : roomToJoin.playerCount;
        int maxPlayerCount = NetworkLobby.UseWebRooms ? webRoomToJoin.CreateOptions.MaxPlayers : roomToJoin.maxPlayers;
        if (playerCount < maxPlayerCount)
        {
            NetworkLobby.Instance.state = "DoConnect";
            // The token is requested only once while a request is pending; TakeTheToken clears the
            // flag and finishes the join.
            if (!tokenRequested)
            {
                tokenRequested = true;
                InAppRecieptManager.GiveMeToken(this.gameObject, "TakeTheToken");
            }
        }
    }

    private bool tokenRequested = false;
    private RoomInfo roomToJoin;
    private WebRoomInfo webRoomToJoin;
    private RoomInfo Room;
    private WebRoomInfo WebRoom;

    public void TakeTheToken(TokenReply tokenReply)
    {
        // The request flag is cleared first, so a later join asks again; a version of -1 is
        // handled as offline.
        tokenRequested = false;
        if (NetworkLobby.version == -1)
        {
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            return;
        }
        // In debugging mode the join goes ahead even when the token reply carries an error;
        // otherwise an error shows the not-available notice.
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            // The token's session values, the selected car and the platform are set as player
            // custom properties before the room is joined.
            ExitGames.Client.Photon.Hashtable sessionTokenTable = new ExitGames.Client.Photon.Hashtable();
            sessionTokenTable["SessionToken"] = tokenReply.Token;
            sessionTokenTable["SessionVip"] = tokenReply.Vip;
            sessionTokenTable["SessionSandKing"] = tokenReply.SandKing;
            sessionTokenTable["SessionBeast"] = tokenReply.Beast;
            sessionTokenTable["SessionClubCar"] = tokenReply.ClubCar;
            sessionTokenTable["CarID"] = CarInformations.GetSelectedCarID();
            sessionTokenTable["platform"] = NetworkLobby.DevicePlatform;
            PhotonNetwork.player.SetCustomProperties(sessionTokenTable);
            // Without a stored name the player becomes "guest" plus a number from 0 to 998, since
            // the integer Random.Range excludes its upper bound.
            string playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999).ToString());
	 		PhotonNetwork.playerName = playerName;
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;


            // clubID is set only when a club has been joined, and it takes that club's name.
            if(DriftClubManager.instance != null && DriftClubManager.instance.joinedClub !=null){
                PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
            }

            // The room is joined by game id in web-room mode, otherwise by room name.
            string name = NetworkLobby.UseWebRooms ? webRoomToJoin.GameId : roomToJoin.name;
            PhotonNetwork.JoinRoom(name);
            NetworkLobby.guiState = "ChatJoin";
        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }

    /// <summary>
    /// Decides whether the Join button shows and may rewrite the join message text. The button is
    /// hidden when there is no ChatView, no message, a non-join message, the local user's own
    /// message, no online status for the sender, or a status other than 6, or status 6 with an
    /// empty room name.
    /// </summary>
    public void UpdateRoom()
    {
        bool inThisRoom = PhotonNetwork.room != null;

        if (ChatView.instance == null)
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
            }
            return;
        }

        // The previous target is dropped on each call, so DoJoin finds a room only when this pass
        // located a joinable one.
        Room = null;
        WebRoom = null;
        if (currentChatMessage == null)
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
            }
            return;
        }
        if (currentChatMessage.Type != ChatMessage.ChatMessageType.Join)
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
            }
            return;
        }
        string me_id = ConfigFile.UserId;
        if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
        {
            me_id += "_#$_com.norvotor.driftwars";
        }

        // The local user's own join message never gets a button; its text is refreshed only when a
        // join button is assigned.
        if (currentChatMessage.SenderId == me_id)
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
                currentChatMessage.RefreshJoinMessage(false, inThisRoom);
                Currect.messageName.text = currentChatMessage.Message;
            }
            return;
        }

        MemberStatus status;
        // TryGetValue leaves status null when the sender is missing from playingOnline, and the
        // next check treats that sender as not joinable.
        ChatManager.Instance.playingOnline.TryGetValue(currentChatMessage.SenderId, out status);
        if (status == null)
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
            }
            currentChatMessage.RefreshJoinMessage(false,inThisRoom);
            Currect.messageName.text = currentChatMessage.Message;
            return;
        }
        // For status 6 the message object is cast to string and read as a room name, then looked
        // up by game id or room name in ChatView's list for the active mode.
        if (status.status == 6)
        {
            string playerRoomName = (string)status.message;
            if (utiles.NotNullOrEmpty(playerRoomName))
            {
                int count = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms.Count : ChatView.instance.rooms.Count;
                for (int i = 0; i < count; i++)
                {
                    string name = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].GameId : ChatView.instance.rooms[i].name;
                    if (name == playerRoomName)
                    {
                        int playerCount = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].ActorNr : ChatView.instance.rooms[i].playerCount;
                        int maxPlayerCount = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].CreateOptions.MaxPlayers : ChatView.instance.rooms[i].maxPlayers;

                        // A match is kept only when it has a free slot and its gameIsPlaying
                        // custom property is true; the button then shows unless the local player
                        // is already in any room.
                        if (playerCount < maxPlayerCount)
                        {
                            bool gameIsPlaying = NetworkLobby.UseWebRooms ? (bool)ChatView.instance.webRooms[i].CreateOptions.CustomProperties["gameIsPlaying"] : (bool)ChatView.instance.rooms[i].customProperties["gameIsPlaying"];
                            if (gameIsPlaying)
                            {
                                if (NetworkLobby.UseWebRooms)
                                {
                                    WebRoom = ChatView.instance.webRooms[i];
                                    Room = null;
                                }
                                else
                                {
                                    WebRoom = null;
                                    Room = ChatView.instance.rooms[i];
                                }
                                if (Currect.join)
                                {
                                    Currect.join.SetActive(!inThisRoom);
                                    currentChatMessage.RefreshJoinMessage(true, inThisRoom);
                                    Currect.messageName.text = currentChatMessage.Message;
                                }
                            }
                        }
                        // The search stops at the first name match, whether or not that room was
                        // joinable.
                        break;
                    }
                }
            }
            else
            {
                if (Currect.join)
                {
                    Currect.join.SetActive(false);
                    currentChatMessage.RefreshJoinMessage(false, inThisRoom);
                    Currect.messageName.text = currentChatMessage.Message;
                }
            }
        }
        else
        {
            if (Currect.join)
            {
                Currect.join.SetActive(false);
                currentChatMessage.RefreshJoinMessage(false, inThisRoom);
                Currect.messageName.text = currentChatMessage.Message;
            }
        }
    }
}
