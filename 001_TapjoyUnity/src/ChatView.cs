/*
 * Shows a scrolling chat list by binding a pool of ChatIcon rows to a padded message list.
 * LoadChat copies incoming ChatMessageV2, ChatMessage or IMMessage entries into fresh ChatMessage
 * objects and measures each one with the first row. It then rebuilds supportMessages so that every
 * message is preceded by one null placeholder per line it takes, and DoFilling calls Drag. Drag
 * turns pixel offsets into whole-row steps of index and rotates the row pool, and
 * updateMessagesList lays out the rows and the scrollbar from index. Update also sends text queued
 * by DoSend on a timer, and OnEnable and OnDisable start and stop room polling that refreshes each
 * row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using ExitGames.Client.Photon.Chat;
using System.Linq;
using System.Diagnostics;

public class ChatView : MonoBehaviour
{
    public string DownLoadedText;
    public UIInputDynamic userInput;
    /// <summary>
    /// Position in supportMessages of the first visible entry; Drag keeps it within
    /// 0..count-rowsCount.
    /// </summary>
    public int index = 0;
    /// <summary>
    /// Length of supportMessages, placeholders included, set by DoFilling; rowsCount is how many
    /// entries fit, and the list scrolls only when count exceeds it.
    /// </summary>
    public int count = 100;
    public int rowsCount = 5;
    /// <summary>
    /// Number of real (non-null) entries in supportMessages, counted by DoFilling.
    /// </summary>
    public int realCount = 0;
    /// <summary>
    /// updateTimer grows by frame time and SendUserText runs once it passes updateInterval;
    /// starting it at the interval makes the first Update send at once.
    /// </summary>
    public float updateTimer = 0.0f;
    public float updateInterval = 5f;
    public GameObject iconPrefab;
    public UIScrollBar scrollbar;
    public List<ChatIcon> children = new List<ChatIcon>();
    /// <summary>
    /// cellSize.y is the height of one text line: the step size of Drag and the vertical unit used
    /// by updateMessagesList.
    /// </summary>
    public Vector3 cellSize = new Vector3(0, 100f);
    private GuiManager gui;
    public bool InGame = false;
    public UILabel GlobalChatLabel;
    public UILabel GameChatLabel;
    public UICamera chatCamera;
    public UIDragChatView chatDrag;
    public Transform bigTL;
    public Transform bigBR;
    public Transform smallTL;
    public Transform smallBR;
    public Transform smallBG;
    public Collider bigChatCollider;
    public Collider smallChatCollider;
    public GameObject anchor;
    public Vector2 uiScale = Vector2.one;
    /// <summary>
    /// Padded list: each message comes after as many null entries as it has lines, so a message of
    /// 3 lines takes 4 slots.
    /// </summary>
    public List<ChatMessage> supportMessages = new List<ChatMessage>();
    private string userInputMsg = string.Empty;
    private string myProfileName;
    public bool showShortMessage = false;
    public bool ShowInviteButton = true;
    public bool ShowMuteButton = true;
    public bool ShowPMButton = true;
    public float bigCameraSize = 1f;
    public float smallCameraSize = 1.3f;
    public List<RoomInfo> rooms = new List<RoomInfo>();
    public List<WebRoomInfo> webRooms = new List<WebRoomInfo>();
    private static ChatView _instance = null;
    /// <summary>
    /// Finds the first ChatView in the scene on first use and caches it; OnDisable clears the cache
    /// so the next access searches again. FindObjectOfType also matches subclasses such as
    /// ChatViewInbox.
    /// </summary>
    public static ChatView instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<ChatView>();
            return _instance;
        }
    }
    private string starTime = string.Empty;
    private string scrollAxisName = "Mouse ScrollWheel";
    public float scrollSpeed = 200;
    private float lastScrollValue;
    /// <summary>
    /// True while a SendUserText run is pending; Update starts no new one until it is cleared.
    /// </summary>
    private bool downloadingNews = false;

    private void Awake()
    {
        updateTimer = updateInterval;
        StartCoroutine(NetworkLobby.getServerTime());
    }

    void Start()
    {
    }

    public void Init()
    {
        // The stored player name replaces the sender name on IM messages sent by this user.
        myProfileName = PlayerPrefsWrapper.GetString("playerName", string.Empty);
    }

    private void OnEnable()
    {
        Init();
        updateTimer = updateInterval;
        downloadingNews = false;

        if (scrollbar)
            scrollbar.onChange += OnScrollBarChange;

        // Web rooms are fetched by NetworkLobby with onRoomsUpdate as its callback, and the Photon
        // poll below is skipped.
        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.DoFetchingWebRooms(onRoomsUpdate);
            return;
        }

        if (InGame == false)
        {
            // Started by name so that OnDisable can stop it with the same string; it is not
            // started while in a game.
            StartCoroutine("DoFetchingRooms");
        }
    }

    private void OnDisable()
    {
        _instance = null;
        StopCoroutine("SendUserText");

        if (scrollbar)
            scrollbar.onChange -= OnScrollBarChange;

        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.StopFetchingWebRooms(onRoomsUpdate);
            return;
        }
        StopCoroutine("DoFetchingRooms");
    }

    public bool selectedIsNull = false;

    private void OnDestroy()
    {
        UnityEngine.Debug.Log("On Destroy");
    }

    IEnumerator DoFetchingRooms()
    {
        // Connects only when NetworkLobby asks for it, then polls every 0.2 s until connected and
        // again until the client has joined the lobby.
        if (NetworkLobby.RequireConnection())
            PhotonNetwork.ConnectUsingSettings(NetworkLobby.photonVersion);

        while (PhotonNetwork.connected == false)
            yield return new WaitForSeconds(0.2f);

        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
            yield return new WaitForSeconds(0.2f);

        // Refreshes every 2 s while rooms exist; an empty list pauses refreshes, checked each
        // second, so the rows keep the last rooms shown.
        while (true)
        {
            while (PhotonNetwork.GetRoomList().Length == 0)
                yield return new WaitForSeconds(1f);
            onRoomsUpdate();
            yield return new WaitForSeconds(2f);
        }
    }

    void onRoomsUpdate()
    {
        // Re-sorts the matching list in place by ref, then every row reads its room again.
        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.getSortedRoomsList(ref webRooms);
        }
        else
        {
            NetworkLobby.getSortedRoomsList(ref rooms);
        }

        if (children != null)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].UpdateRoom();
            }
        }
    }

    /// <summary>
    /// Queues the typed text for SendUserText and sets the timer to full so the next Update sends
    /// it; empty input is ignored, and a second DoSend before that send replaces the queued text.
    /// </summary>
    void DoSend()
    {
        if (string.IsNullOrEmpty(userInput.text) == false)
        {
            this.userInputMsg = userInput.text;
            userInput.text = string.Empty;
            updateTimer = updateInterval;
        }
    }

    void OnScrollBarChange(UIScrollBar sb)
    {
    }

    private void updateMessagesList()
    {
        // Walks supportMessages from index-1, one entry per step, while linesCount counts steps
        // from -1. A null placeholder sets i back so the same row takes the next entry, yet it
        // still advances linesCount, so each message sits below all the lines before it, centred
        // on its own height. With cellSize.y 100, index 0 and [null, null, A(2 lines), null, B(1
        // line)]: row 0 is emptied for j=-1, row 1 gets A at y = -100*(2-1) = -100, and row 2 gets
        // B at y = -100*(4-0.5) = -350. Entries past the end leave rows empty.
        int i = 0;
        int j = index - 1;
        int linesCount = -1;

        for (i = 0; i < children.Count; i++)
        {
            if (supportMessages.Count > j && j >= 0)
            {
                ChatMessage message = supportMessages[j];
                if (message == null)
                {
                    i--;
                }
                else
                {
                    children[i].setChatMessage(message, j + 1);

                    float random = 0;
                    children[i].transform.localPosition = new Vector3(cellSize.x, -cellSize.y * (linesCount - message.linesCount * 0.5f) + random, children[i].transform.localPosition.z);
                }
            }
            else
            {
                children[i].setChatMessage(null, j + 1);
            }

            j++;
            linesCount++;

        }
        if (scrollbar)
        {
            if (count > rowsCount)
            {
                // Bar size is the visible fraction and position is the scrolled fraction:
                // rowsCount 5, count 20 and index 3 give 0.25 and 0.2. Time.time passes 1 after
                // the first second and Lerp clamps t, so the value then goes straight to pos.
                float barsize = (float)rowsCount / (float)count;

                scrollbar.barSize = barsize;
                float pos = (float)index / (float)(count - rowsCount);
                scrollbar.scrollValue = Mathf.Lerp(scrollbar.scrollValue, pos, Time.time);
            }
            else
            {
                // Everything fits: a full bar at the top.
                scrollbar.barSize = 1f;
                scrollbar.scrollValue = 0;
            }
        }
    }

    private void DoFilling()
    {
        // count includes placeholders while realCount holds only messages; Drag with a zero delta
        // then clamps index to the new count and redraws.
        realCount = 0;
        for (int i = 0; i < supportMessages.Count; i++)
        {
            if (supportMessages[i] != null)
            {
                realCount++;
            }
        }
        count = supportMessages.Count;
        Drag(Vector2.zero);


    }

    /// <summary>
    /// Loading empty arrays rebuilds an empty list, so count drops to 0 and Drag resets index and
    /// offset to 0.
    /// </summary>
    public void ClearView()
    {
        supportMessages.Clear();
        LoadChat("", new string[0], new object[0], LanguageCode.EN);
    }

    /// <summary>
    /// Loads the channel at once, replacing what is shown.
    /// </summary>
    public void LoadChat(ChatChannel chatChannel, LanguageCode lang)
    {
        supportMessages.Clear();
        LoadChat(chatChannel.Name, chatChannel.Senders.ToArray(), chatChannel.Messages.ToArray(), lang);
    }

    /// <summary>
    /// Replaces the view only once every message in the channel reports loaded; waitLoading checks
    /// once per frame.
    /// </summary>
    public void LoadChat(ChatChannel chatChannel)
    {
        supportMessages.Clear();
        StartCoroutine(waitLoading(chatChannel.Name, chatChannel.Senders.ToArray(), chatChannel.Messages.ToArray()));
    }

    /// <summary>
    /// Merges two channels, the first and then the second, skipping null channels or lists, and
    /// loads them once they finish loading.
    /// </summary>
    public void LoadChat(string chatName, ChatChannel chatChannel1, ChatChannel chatChannel2)
    {
        supportMessages.Clear();

        List<string> senders = new List<string>();

        if (chatChannel1 != null && chatChannel1.Senders != null)
            senders.AddRange(chatChannel1.Senders);

        if (chatChannel2 != null && chatChannel2.Senders != null)
            senders.AddRange(chatChannel2.Senders);

        List<object> messages = new List<object>();

        if (chatChannel1 != null && chatChannel1.Messages != null)
            messages.AddRange(chatChannel1.Messages);

        if (chatChannel2 != null && chatChannel2.Messages != null)
            messages.AddRange(chatChannel2.Messages);

        StartCoroutine(waitLoading(chatName, senders.ToArray(), messages.ToArray()));
    }

    IEnumerator waitLoading(string channelName, string[] senders, object[] messages)
    {
        for (int i = 0; i < messages.Length; i++)
        {
            ChatMessage message = (ChatMessage)messages[i];
            if (message == null)
                continue;
            while (message.GetIsLoaded() == false)
            {
                yield return null;
            }
        }
        LoadChat(channelName, senders, messages, LanguageCode.EN);
    }

    /// <summary>
    /// Replaces the view with IM messages, which LoadChat copies as plain ChatMessage objects.
    /// </summary>
    public void LoadIMChat(List<IMMessage> iMsgs)
    {
        supportMessages.Clear();
        LoadChat(null, null, iMsgs.ToArray(), LanguageCode.EN);
    }

    /// <summary>
    /// Adds messages to supportMessages without clearing it, so callers that want a fresh view
    /// clear it first. Entries already there are kept, and their placeholders are dropped and
    /// rebuilt below. Each new message goes to index 0, so the input order is reversed. Types are
    /// matched by exact GetType equality, so any other type, subclasses included, is skipped. Time
    /// strings are milliseconds turned into seconds, so "1500000" becomes "1500"; long.Parse throws
    /// on anything that is not an integer, which ends the load.
    /// </summary>
    public void LoadChat(string channelName, string[] senders, object[] messages, LanguageCode lang = LanguageCode.EN)
    {
        if (children.Count == 0)
        {
            UnityEngine.Debug.LogError("---ATTENTION : CHIDLREN COUNT IS 0");
            Init();
        }

        for (int i = 0; i < messages.Length; i++)
        {
            object m = messages[i];
            if (m == null)
                continue;

            if (m.GetType() == typeof(ChatMessageV2))
            {
                ChatMessageV2 messageToAdd = (ChatMessageV2)m;

                // Muted senders are dropped before copying.
                if (ChatManager.Instance.MutedFriends.Contains(messageToAdd.SenderId))
                    continue;

                string userId = ConfigFile.UserId;
                if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
                {
                    userId += "_#$_com.norvotor.driftwars";
                }

                // Kept only when public (no receiver) or sent by or to this user.
                if (string.IsNullOrEmpty(messageToAdd.ReceiverId)
                    || messageToAdd.SenderId == userId
                    || messageToAdd.ReceiverId == userId)
                {
                    lock (messageToAdd)
                    {
                                ChatMessageV2 newMessage = new ChatMessageV2();
                                newMessage.SetIsLoaded(messageToAdd.GetIsLoaded());
                                newMessage.SenderId = messageToAdd.SenderId;
                                newMessage.SenderName = messageToAdd.SenderName;
                                newMessage.Message = messageToAdd.Message;
                                newMessage.TimeInSeconds = (long.Parse(messageToAdd.Time) / 1000).ToString();

                                // The first row is used as a measuring probe: the message is set
                                // on it so its wrapped line count can be read back;
                                // updateMessagesList sets every row again afterwards.
                                children[0].setChatMessage(newMessage, i);
                                newMessage.linesCount = mathUtiles.ToInt(children[0].linesCount);
                                newMessage.ReceiverId = messageToAdd.ReceiverId;
                                newMessage.ReceiverName = messageToAdd.ReceiverName;
                                newMessage.Type = messageToAdd.Type;
                                newMessage.RefreshJoinMessage(false, false);

                                // The own id, suffixed in that bundle, is not added as a friend.
                                if (messageToAdd.Type == MessageType.AddFriendMessage && messageToAdd.SenderId != userId)
                                {
                                    ChatManager.Instance.chatClient.AddFriends(new string[] { messageToAdd.SenderId });
                                }
                                supportMessages.Insert(0, newMessage);
                    }
                }
            }
            else if (m.GetType() == typeof(ChatMessage))
            {
                ChatMessage messageToAdd = (ChatMessage)m;

                lock (messageToAdd)
                {
                    if (ChatManager.Instance.MutedFriends.Contains(messageToAdd.SenderId))
                        continue;

                    ChatMessage newMessage = new ChatMessage();
                    newMessage.SetIsLoaded(messageToAdd.GetIsLoaded());
                    newMessage.SenderId = messageToAdd.SenderId;
                    newMessage.SenderName = messageToAdd.SenderName;
                    newMessage.Message = messageToAdd.Message;
                    newMessage.TimeInSeconds = (long.Parse(messageToAdd.Time) / 1000).ToString();

                    children[0].setChatMessage(newMessage, i);
                    newMessage.linesCount = mathUtiles.ToInt(children[0].linesCount);
                    supportMessages.Insert(0, newMessage);
                    newMessage.SetData(messageToAdd.GetData());
                }
            }
            else if (m.GetType() == typeof(IMMessage))
            {
                IMMessage messageToAdd = (IMMessage)m;
                lock (messageToAdd)
                {
                    ChatMessage newMessage = new ChatMessage();
                    newMessage.SenderId = messageToAdd.userID;
                    newMessage.SenderName = messageToAdd.name;
                    // Own IM messages show the name read from player prefs by Init, not the name
                    // stored in the message.
                    if (newMessage.SenderId.Equals(ConfigFile.UserId))
                    {
                        newMessage.SenderName = myProfileName;
                    }
                    newMessage.Message = messageToAdd.message;
                    newMessage.TimeInSeconds = (long.Parse(messageToAdd.time) / 1000).ToString();

                    children[0].setChatMessage(newMessage, i);
                    newMessage.linesCount = mathUtiles.ToInt(children[0].linesCount);
                    supportMessages.Insert(0, newMessage);
                }

            }
        }

        // Rebuilds the padded list. Nulls from earlier rebuilds are skipped, each message gets
        // linesCount placeholders ahead of it, and previewsLines records the lines before it. For
        // example, A with 2 lines and B with 1 give [null, null, A, null, B], with A.previewsLines
        // 0 and B.previewsLines 2, so count becomes 5.
        List<ChatMessage> newSupportMessages = new List<ChatMessage>();
        int lenght = 0;

        for (int i = 0; i < supportMessages.Count; i++)
        {
            if (supportMessages[i] == null)
                continue;

            for (int j = 0; j < supportMessages[i].linesCount; j++)
                newSupportMessages.Add(null);

            newSupportMessages.Add(supportMessages[i]);
            supportMessages[i].previewsLines = lenght;
            lenght += supportMessages[i].linesCount;
        }
        supportMessages.Clear();
        supportMessages.AddRange(newSupportMessages);
        DoFilling();
    }

    /// <summary>
    /// The large negative delta steps index down until it clamps at 0, then the offset is clamped
    /// to 0, leaving the list at its first entry.
    /// </summary>
    public void ResetView()
    {
        index = 0;
        Drag(new Vector2(1000, -1000));

    }

    private class SupportRespond
    {
        public ChatMessage[] Messages;
        public int NextUpdate;
        public bool Reset;
        public string Error;
    }

    // Sends the text DoSend took from the input, through the word filter, to the chat; the next
    // send starts after updateInterval, or on the frame after DoSend.
    IEnumerator SendUserText()
    {
        // The queue is emptied first so the text is sent once; empty filtered text sends nothing,
        // and setting updateTimer to 0 restarts the full interval.
        string text = ChatFilter.Instance.ProcessText(userInputMsg);
        userInputMsg = string.Empty;
        if (text.Length > 0)
            ChatManager.Instance.SendChatMessage(text);
        downloadingNews = false;
        updateTimer = 0;
        yield break;
    }

    public void Update()
    {
        // The wheel delta is negated and scaled by scrollSpeed; a held arrow key adds 0.1 *
        // scrollSpeed per frame, 20 units at the default 200, so key scrolling depends on frame
        // rate.
        float distance = Input.GetAxis(scrollAxisName);
        if (distance != 0)
        {
            Drag(new Vector2(0, -1 * distance * scrollSpeed));
        }

        if (Input.GetKey(KeyCode.DownArrow))
            Drag(new Vector2(0, 0.1f * scrollSpeed));
        else if (Input.GetKey(KeyCode.UpArrow))
            Drag(new Vector2(0, -0.1f * scrollSpeed));

        // downloadingNews is cleared when SendUserText ends, so one send runs at a time.
        if (downloadingNews == false)
        {
            updateTimer += Time.deltaTime;
            if (updateTimer > updateInterval)
            {
                downloadingNews = true;
                StartCoroutine(SendUserText());
            }
        }


    }

    /// <summary>
    /// Adds the scaled delta to the list's y offset, then spends the offset in whole rows. While
    /// the offset exceeds one cellSize.y, index moves by one (up for a positive offset), clamped to
    /// 0..count-rowsCount, and cellSize.y is taken off. With cellSize.y 100, y 30 and delta 250, f
    /// is 280, two steps raise index by 2, and 80 is left as the offset.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        Vector2 vector = Vector2.Scale(delta, this.uiScale);
        float f = base.transform.localPosition.y + vector.y;
        if (count > rowsCount)
        {
            while (Mathf.Abs(f) > cellSize.y)
            {
                int num2 = this.index;
                this.index = Mathf.Clamp(this.index + ((f <= 0) ? -1 : 1), 0, count - rowsCount);
                int num3 = this.index - num2;
                if (num3 != 0)
                {
                    num2 = Mathf.Clamp(this.index, 0, count - rowsCount);
                    
                    // selectedIsNull records whether the new first entry is a placeholder. Only a
                    // real message rotates the pool: moving forward sends the first row to the
                    // end, and moving back brings the last row to the front.
                    selectedIsNull = supportMessages[num2] == null;
                    if (supportMessages[num2] != null)
                    {

                        if (num3 > 0)
                        {
                            ChatIcon icon = this.children[0];
                            this.children.Remove(icon);
                            this.children.Add(icon);
                        }
                        else
                        {
                            ChatIcon item = this.children[this.children.Count - 1];
                            this.children.Remove(item);
                            this.children.Insert(0, item);
                        }

                    }

                   
                }
                f = Mathf.MoveTowards(f, 0f, cellSize.y);
            }
            // At either end the leftover offset is clamped so the list cannot be pulled past its
            // first or last entry.
            if (index == 0)
            {
                f = Mathf.Max(f, 0f);
            }
            if (index >= (count - rowsCount))
            {
                f = Mathf.Min(f, 0f);
            }
        }
        else
        {
            // Everything fits: stay at the top.
            index = 0;
            f = 0f;
        }
        base.transform.localPosition = new Vector3(base.transform.localPosition.x, f, base.transform.localPosition.z);
        // Rows are redrawn on every Drag, including a zero delta.
        updateMessagesList();
    }

    public void Scroll(float delta)
    {
    }

    public void HideAllChatOptions()
    {
        // GetComponentsInChildren skips inactive rows by default; RequireReceiver makes Unity log
        // an error for any row object with no HideMessageOptions handler.
        ChatIcon[] allIcon = GetComponentsInChildren<ChatIcon>();
        for (int i = 0; i < allIcon.Length; i++)
        {
            allIcon[i].gameObject.SendMessage("HideMessageOptions", SendMessageOptions.RequireReceiver);
        }
    }


}
