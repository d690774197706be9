using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inbox tab: the player's conversations (friends neither asking nor blocked), the newest
/// first, in the rows of its list; redrawn whenever the inbox is fetched.
/// </summary>
public class InboxPage : MonoBehaviour
{
	public BetterList betterList;

	List<IMResponeFriend> friends = new List<IMResponeFriend>();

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
		friends = InboxManager.instance.friends.FindAll(f => !f.isRequest && !f.isBlocked);
		friends.Sort((a, b) => Time(b).CompareTo(Time(a)));
		betterList.DoFilling(friends.Count);
	}

	static long Time(IMResponeFriend friend)
	{
		IMMessage last = InboxManager.instance.GetUserLastMessage(friend.friendID);
		return last != null ? long.Parse(last.time) : 0;
	}

	// From the list: the rows show the conversations from the first visible one.
	void UpdateItems(int index)
	{
		InboxItem[] items = betterList.GetComponentsInChildren<InboxItem>();
		for (int i = 0; i < items.Length; i++)
		{
			int realIndex = index + i - 1;
			if (realIndex >= 0 && realIndex < friends.Count)
				items[i].Setup(friends[realIndex], realIndex);
			else
				items[i].Setup(null, -1);
		}
	}
}
