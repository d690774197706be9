/*
 * Feeds one ChatView from ChatManager for a single room. When enabled it subscribes to
 * ChatManager's events, takes the channel key from the room type and, if ChatManager holds
 * messages under that key, rebuilds the view from them. For the Game view, incoming messages for
 * the Photon room the player is in are added to that stored list and to the view. Messages on the
 * matching channel reach only the view. Each load calls Drag 0.1 s later through Invoke.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChatViewer : MonoBehaviour
{
    public ChatRoom.RoomType room;

    public ChatView chatView;
    private string channel;

    void OnEnable()
    {
        // OnDisable removes handlers using new delegate objects, which works because delegates
        // compare equal by target and method.
        ChatManager.OnReceiveChatMessage += new ChatManager._OnReceiveChatMessage(OnReceiveChatMessage);
        ChatManager.OnSubscribeChannel += new ChatManager._OnSubscribeChannel(OnSubscribeChannel);
        channel = room.ToString();
        // The game room view reads and stores its history under its own key, apart from the
        // global channel's.
        if (room == ChatRoom.RoomType.Game)
            channel = ChatRoom.RoomType.Game.ToString();
        LoadChat();
    }

    void OnDisable()
    {
        ChatManager.OnReceiveChatMessage -= new ChatManager._OnReceiveChatMessage(OnReceiveChatMessage);
        ChatManager.OnSubscribeChannel -= new ChatManager._OnSubscribeChannel(OnSubscribeChannel);
    }

    void LoadChat()
    {
        if (ChatManager.Instance.chatMsgs.ContainsKey(channel))
        {
            List<object> messages = ChatManager.Instance.chatMsgs[channel];
            // The view is shown again (a tab, the inbox): it starts from the channel's messages.
            chatView.supportMessages.Clear();
            chatView.LoadChat(channel, null, messages.ToArray(), LanguageCode.EN);
            Invoke("Drag", 0.1f);
        }
    }

    void Drag()
    {
        chatView.Drag(Vector2.zero);
    }

    void OnReceiveChatMessage(string channelName, string[] senders, object[] messages)
    {
        if (chatView == null)
        {
            Debug.LogError("chatView == null");
            return;
        }

        // The Game view matches messages by the current Photon room's name rather than by channel,
        // and stores them under its channel key so the next OnEnable shows them too.
        if (room == ChatRoom.RoomType.Game
            && PhotonNetwork.room != null
            && PhotonNetwork.room.name == channelName)
        {
            if (ChatManager.Instance.chatMsgs.ContainsKey(channel))
            {
                List<object> _messages = ChatManager.Instance.chatMsgs[channel];
                _messages.AddRange(messages.ToList());
            }
            else
            {
                ChatManager.Instance.chatMsgs.Add(channel, messages.ToList());
            }
            chatView.LoadChat(channel, senders, messages, LanguageCode.EN);
            Invoke("Drag", 0.1f);
        }
        else
		if (string.IsNullOrEmpty(channelName) == false 
		&& channelName.Equals(channel))
        {
            chatView.LoadChat(channelName, senders, messages, LanguageCode.EN);
            Invoke("Drag", 0.1f);
        }
    }

    private void OnSubscribeChannel(string[] channels, bool[] results)
    {
    }
}
