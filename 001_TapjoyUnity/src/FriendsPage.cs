using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The friends tab: the friend requests (accept or delete), the blocked players (unblock), and the
/// search for players by name (each found one can be messaged), each in the rows of its own list;
/// the inbox's lists are redrawn whenever the inbox is fetched.
/// </summary>
public class FriendsPage : MonoBehaviour
{
	class SearchReply
	{
		public string error;
		public List<IMUserSearch> users;
	}

	public BetterList requestsList;
	public BetterList blockedList;
	public BetterList searchList;
	public UIInput searchInput;

	List<IMResponeFriend> requests = new List<IMResponeFriend>();
	List<IMResponeFriend> blocked = new List<IMResponeFriend>();
	List<IMUserSearch> users = new List<IMUserSearch>();

	void OnEnable()
	{
		InboxManager.OnReceiveIMFriends += OnReceiveIMFriends;
		Refresh();
	}

	void OnDisable()
	{
		InboxManager.OnReceiveIMFriends -= OnReceiveIMFriends;
	}

	void OnReceiveIMFriends(List<IMResponeFriend> received)
	{
		Refresh();
	}

	public void Refresh()
	{
		requests = InboxManager.instance.friends.FindAll(f => f.isRequest);
		blocked = InboxManager.instance.friends.FindAll(f => f.isBlocked && !f.isRequest);
		requestsList.DoFilling(requests.Count);
		blockedList.DoFilling(blocked.Count);
	}

	/// <summary>
	/// Asks the game server for the players whose name holds the typed text.
	/// </summary>
	void DoSearch()
	{
		StopCoroutine("search");
		StartCoroutine("search", searchInput.text);
	}

	IEnumerator search(string text)
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("name", text);
		WWW www = new WWW(ConfigFile.SERVER_URL + "user_search.jsp", form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("user search : " + www.error);
			yield break;
		}
		SearchReply reply = JsonMapper.ToObject<SearchReply>(www.text);
		if (!string.IsNullOrEmpty(reply.error))
			Debug.LogError("user search : " + reply.error);
		users = reply.users ?? new List<IMUserSearch>();
		searchList.DoFilling(users.Count);
	}

	// From any of the lists: each list's rows show its entries from its first visible one.
	void UpdateItems(int index)
	{
		Fill(requestsList.GetComponentsInChildren<FriendRequestInboxItem>(), requestsList.index, requests);
		Fill(blockedList.GetComponentsInChildren<BlockInboxItem>(), blockedList.index, blocked);
		SearchItem[] found = searchList.GetComponentsInChildren<SearchItem>();
		for (int i = 0; i < found.Length; i++)
		{
			int realIndex = searchList.index + i - 1;
			found[i].Setup(realIndex >= 0 && realIndex < users.Count ? users[realIndex] : null, realIndex);
		}
	}

	static void Fill(InboxItem[] items, int index, List<IMResponeFriend> list)
	{
		for (int i = 0; i < items.Length; i++)
		{
			int realIndex = index + i - 1;
			items[i].Setup(realIndex >= 0 && realIndex < list.Count ? list[realIndex] : null, realIndex);
		}
	}
}
