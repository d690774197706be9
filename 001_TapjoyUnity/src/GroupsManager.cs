/*
 * Keeps the player's groups in a dictionary keyed by group id, stored as JSON in player prefs,
 * with one button per group in a UITable labelled with the group name. Start rebuilds the buttons
 * from prefs. AddGroup and RemoveGroup change the dictionary, save at once, raise static events
 * and add or remove the button. Member changes alter only the group objects in memory and are
 * written by the next save. A click calls LoadGroup, which highlights that button and turns off
 * private chat in ChatManager.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GroupsManager : MonoBehaviour
{
    public static GroupsManager Instance = null;

    /// <summary>
    /// AddGroup and RemoveGroup invoke these directly, so each needs a subscriber before a group is
    /// added or removed.
    /// </summary>
    public delegate void _OnGroupAdded(string groupId);
    public static _OnGroupAdded OnGroupAdded;

    public delegate void _OnGroupRemoved(string groupId);
    public static _OnGroupRemoved OnGroupRemoved;

    public UITable Table;
    public GameObject GroupPrefab;
    public Dictionary<string, Group> MyGroups;
    private string groupsKey = "MyGroups";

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
        // Groups, like friends, are also saved as they are added or removed.
        Save();
    }

    private void Load()
    {
        Table.children.Clear();

        foreach (Transform child in Table.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        MyGroups = new Dictionary<string, Group>();
        string json = PlayerPrefsWrapper.GetString(groupsKey, string.Empty);
        if (string.IsNullOrEmpty(json) == false)
        {
            Dictionary<string, Group> result = JsonMapper.ToObject<Dictionary<string, Group>>(json);

            foreach (string key in result.Keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                MyGroups.Add(key, result[key]);
                Setup(key);
            }

    }
    }

    private void Save()
    {
        string json = JsonMapper.ToJson(MyGroups);
        PlayerPrefsWrapper.SetString(groupsKey, json);
        PlayerPrefsWrapper.Save();
    }

    public void Setup(string groupId)
    {
        // The group must already be in MyGroups; Load and AddGroup add it before calling here.
        Group group = MyGroups[groupId];

        GameObject go = Instantiate(GroupPrefab) as GameObject;
        go.name = groupId;
        go.transform.parent = Table.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(GroupPrefab.transform.localScale.x, GroupPrefab.transform.localScale.y, GroupPrefab.transform.localScale.z);

        UIButtonMessageParam click = go.GetComponent<UIButtonMessageParam>();
        if (click == null)
        {
            click = go.AddComponent<UIButtonMessageParam>();
        }

        click.target = transform.gameObject;
        click.functionName = "LoadGroup";
        click.parameter = groupId;

        UILabel label = utiles.findChildByName<UILabel>(go, "label", false);
		label.text = group.GroupName;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            GameObject.Destroy(panel);
        }
        
        Table.Reposition();
    }

    public void Remove(string groupId)
    {
        GameObject button = GetButton(groupId);
        if (button != null)
        {
            GameObject.Destroy(button);
        }
    }

    public void LoadGroup(string groupId)
    {
        Debug.Log("LoadGroup : " + groupId);
        
        GameObject button = GetButton(groupId);
        if (button != null)
        {
            SelectButton(button);
        }

        ChatManager.Instance.doingPrivateChat = false;
    }

    public void AddGroup(Group group)
    {
        if (MyGroups.ContainsKey(group.GroupId) == false)
        {
            // The current user is put in Members before the group is stored and saved, so every
            // group added here lists the player.
            if (group.Members.Contains(ConfigFile.UserId) == false)
            {
                group.Members.Add(ConfigFile.UserId);
            }

            MyGroups.Add(group.GroupId, group);
            Save();

            // Order: save, event, then button; RemoveGroup instead destroys the button before
            // raising its event.
            OnGroupAdded(group.GroupId);

            Setup(group.GroupId);
        }
        else
        {
            Debug.Log("Add Group : " + group.GroupId + " already exist");
        }
    }

    public void RemoveGroup(Group group)
    {
        if (MyGroups.ContainsKey(group.GroupId))
        {
            // Membership is removed from the Group passed in, while the dictionary entry is found
            // only by GroupId.
            if (group.Members.Contains(ConfigFile.UserId))
            {
                group.Members.Remove(ConfigFile.UserId);
            }

            MyGroups.Remove(group.GroupId);
            Save();
            Remove(group.GroupId);
            OnGroupRemoved(group.GroupId);
        }
        else
        {
            Debug.Log("Remove Group : " + group.GroupId + " doesn't exist");
        }
    }

    /// <summary>
    /// Members change in memory only; the group is written out by the next Save from AddGroup,
    /// RemoveGroup or OnDestroy. An unknown group id logs an error.
    /// </summary>
    public void AddMember(string groupId, string userId)
    {
        Group group = null;
        if (MyGroups.TryGetValue(groupId, out group))
        {
            if (group.Members.Contains(userId) == false)
            {
                group.Members.Add(userId);
            }
        }
        else
        {
            Debug.LogError("AddMember : group " + groupId + " doesn't exist");
            return;
        }

        string channelName = MyGroups[groupId].GroupId;
    }

    public void RemoveMember(string groupId, string userId)
    {
        Group group = null;
        if (MyGroups.TryGetValue(groupId, out group))
        {
            if (group.Members.Contains(userId))
            {
                group.Members.Remove(userId);
            }
        }
        else
        {
            Debug.LogError("RemoveMember : group " + groupId + " doesn't exist");
        }
    }

    /// <summary>
    /// Returns the first group with exactly that name in dictionary order, or null; names need not
    /// be unique.
    /// </summary>
    public Group GetGroupByName(string name)
    {
        foreach (string key in MyGroups.Keys)
        {
            if (MyGroups[key].GroupName.Equals(name))
            {
                return MyGroups[key];
            }
        }

        return null;
    }

    private GameObject GetButton(string id)
    {
        foreach (Transform child in Table.transform)
        {
            if (child.GetComponent<UIButtonMessageParam>().parameter.Equals(id))
            {
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Every button is reset to the plain texture first, so only the chosen one shows the
    /// highlighted texture.
    /// </summary>
    public void SelectButton(GameObject btn)
    {
        UnSelectAll();
        UITextureDynamic t = utiles.findChildByName<UITextureDynamic>(btn, "texture", false);
		t.File = "GoldBlackButtoonL _d";
    }

    public void UnSelectAll()
    {
        foreach (Transform child in Table.transform)
        {
			UITextureDynamic t = utiles.findChildByName<UITextureDynamic>(child.gameObject, "texture", false);
            t.File = "GoldBlackButtoonL";
        }
    }
}

/// <summary>
/// Stored as JSON through its public fields; CreateGroup sets MaxLimit to 5 and builds GroupId from
/// the owner id and the name.
/// </summary>
public class Group
{
    public string GroupId;
    public string GroupName;
    public string Owner;
    public List<string> Members;
    public int MaxLimit;
    public string LastUpdated;
}
