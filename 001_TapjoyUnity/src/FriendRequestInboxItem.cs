/*
 * Inbox row for a pending friend request that skips the base row's last-message and mute setup;
 * accept and delete pass the friend's ID to InboxManager and throw when no friend is set.
 */
using System;
using UnityEngine;

public class FriendRequestInboxItem : InboxItem
{

	// Use this for initialization
	void Awake(){
		base.Awake ();
	}

	void OnEnable ()
	{
		base.OnEnable();
	}
	
	void OnDisable ()
	{
		base.OnDisable();
	}

	public override void SetupOverride () 
	{
		// NOTHING TO DO
	}

	void OnAccept ()
	{
		if(friend == null)
			throw new ArgumentNullException();

		Debug.Log("OnAccept : " + friend.name);
		InboxManager.instance.AcceptFriendRequest(friend.friendID);
	}

	void OnDelete ()
	{
		if(friend == null)
			throw new ArgumentNullException();

		Debug.Log("OnDelete : " + friend.name);
		InboxManager.instance.DeleteFriendRequest(friend.friendID);
	}
}
