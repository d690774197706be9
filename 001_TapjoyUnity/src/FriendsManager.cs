/*
 * Keeps the player's friends in a dictionary keyed by friend id, stored as JSON in player prefs,
 * and shows one button per friend in a UITable. Start rebuilds the table from prefs. AddFriend and
 * RemoveFriend change the dictionary, save at once, raise the static events and then add or remove
 * the button. A button click calls LoadFriend with its id, which opens a private chat on that
 * friend's stored channel. Instance is set in Awake, and OnDestroy saves once more.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class FriendsManager : MonoBehaviour
{
    public static FriendsManager Instance = null;

    public delegate void _OnFriendAdded(string friendId);
    /// <summary>
    /// AddFriend invokes this directly, so a handler must be subscribed before a new friend is
    /// added; RemoveFriend does the same with OnFriendRemoved.
    /// </summary>
    public static _OnFriendAdded OnFriendAdded;

    public delegate void _OnFriendRemoved(string friendId);
    public static _OnFriendRemoved OnFriendRemoved;

    public UITable Table;
    public GameObject FriendPrefab;
    public Dictionary<string, Friend> MyFriends;
    private string friendsKey = "MyFriends";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (Table == null)
        {
            Table = GetComponent<UITable>();
        }

        Load();
    }

    void OnDestroy()
    {
        // Friends are also saved as they are added or removed, so an abrupt exit keeps them.
        Save();
    }

    private void Load()
    {
        // Clears the table's list and destroys the old buttons; Destroy takes effect at the end of
        // the frame, so the old objects still exist while the new ones are set up.
        Table.children.Clear();

        foreach (Transform child in Table.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        MyFriends = new Dictionary<string, Friend>();
        string json = PlayerPrefsWrapper.GetString(friendsKey, string.Empty);
        if (string.IsNullOrEmpty(json) == false)
        {
            // LitJson maps the saved object from id to Friend; empty ids are skipped, and
            // malformed JSON makes ToObject throw.
            Dictionary<string, Friend> result = JsonMapper.ToObject<Dictionary<string, Friend>>(json);

            foreach (string key in result.Keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                MyFriends.Add(key, result[key]);
                Setup(key);
            }
        }
    }

    private void Save()
    {
        string json = JsonMapper.ToJson(MyFriends);
        PlayerPrefsWrapper.SetString(friendsKey, json);
        PlayerPrefsWrapper.Save();
    }

    public void Setup(string friendId)
    {
        GameObject go = Instantiate(FriendPrefab) as GameObject;
        go.name = friendId;
        // Setting parent keeps the world transform, so local position and scale are reset
        // afterwards to sit at the table origin with the prefab's scale; Reposition then lays the
        // table out.
        go.transform.parent = Table.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(FriendPrefab.transform.localScale.x, FriendPrefab.transform.localScale.y, FriendPrefab.transform.localScale.z);

        UIButtonMessageParam click = go.GetComponent<UIButtonMessageParam>();
        if (click == null)
        {
            click = go.AddComponent<UIButtonMessageParam>();
        }

        // A click sends LoadFriend to this object with the friend id as argument, and GetButton
        // matches the same parameter later.
        click.target = transform.gameObject;
        click.functionName = "LoadFriend";
        click.parameter = friendId;

        UILabel label = utiles.findChildByName<UILabel>(go,"label", false);
        label.text = friendId;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            GameObject.Destroy(panel);
        }
        
        Table.Reposition();
    }

    /// <summary>
    /// Only the button goes; the dictionary entry is left to RemoveFriend.
    /// </summary>
    public void Remove(string friendId)
    {
        GameObject button = GetButton(friendId);
        if (button != null)
        {
            GameObject.Destroy(button);
        }
    }

    public void LoadFriend(string friendId)
    {
        Debug.Log("LoadFriend : " + friendId);

        GameObject button = GetButton(friendId);

        if (button != null)
        {
            SelectButton(button);
        }

        // The id must be in MyFriends; an unknown id throws KeyNotFoundException.
        string channelName = MyFriends[friendId].ChannelName;

        ChatManager.Instance.SetupPrivateChat(friendId, channelName);
    }

    public void AddFriend(AddFriendMessage friend)
    {

        Friend _friend;
        // A friend already known is only logged; a new one is saved before the event is raised,
        // and its button is made last.
        if (MyFriends.TryGetValue(friend.Sender, out _friend) == false)
        {
            _friend = new Friend() { FriendId = friend.Sender, ChannelName = friend.ChannelName, LastUpdated = NetworkLobby.ServerTime.ToString() };

            MyFriends.Add(friend.Sender, _friend);
            Save();

            OnFriendAdded(friend.Sender);

            Setup(friend.Sender);

            Debug.Log("Added friend : " + friend.Sender + " in friend list");
        }
        else
        {
            Debug.Log(friend.Sender + " already exist");
        }
    }

    public void RemoveFriend(string friendId)
    {
        Friend friend;
        if (MyFriends.TryGetValue(friendId, out friend))
        {
            MyFriends.Remove(friendId);
            Save();

            // Here the event comes before the button is destroyed.
            OnFriendRemoved(friendId);

            Remove(friendId);

            Debug.Log("Remove " + friendId + " in friend list");
        }
        else
        {
            Debug.Log("Remove friend : " + friendId + " not found");
        }
    }

    private GameObject GetButton(string id)
    {
        foreach (Transform child in Table.transform)
        {
            // Every table child must carry UIButtonMessageParam; the first whose parameter equals
            // the id is returned, or null if none does.
            if (child.GetComponent<UIButtonMessageParam>().parameter.Equals(id))
            {
                return child.gameObject;
            }
        }

        return null;
    }

    public void SelectButton(GameObject btn)
    {
    }

    public void UnSelectAll()
    {
        foreach (Transform child in Table.transform)
        {
            UITextureDynamic t = utiles.findChildByName<UITextureDynamic>(child,"texture", false);
            t.File = "GoldBlackButtoonL";
        }
    }

}

/// <summary>
/// Stored as JSON through its public fields: the id, the private channel name and the server time
/// when added.
/// </summary>
public class Friend
{
    public string FriendId;
    public string ChannelName;
    public string LastUpdated;
}
