/*
 * Inbox row for a blocked friend: it adds no extra setup, and its delete action unblocks the
 * friend through InboxManager by ID.
 */
using System;
using UnityEngine;

public class BlockInboxItem : InboxItem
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

	void OnDelete ()
	{
		if(friend == null)
			throw new ArgumentNullException();

		Debug.Log("OnDelete : " + friend.name);
		InboxManager.instance.UnBlockFriend(friend.friendID);
	}
}
