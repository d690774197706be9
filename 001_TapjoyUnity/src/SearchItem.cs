/*
 * Drives one recycled row of a user search list. Setup binds an IMUserSearch, fills name, flag and
 * game icon, and loads the avatar through the same server-then-image chain as the inbox rows,
 * caching country and texture on the user object. Actions on the row check the blocked state
 * before opening a private message dialog, send the message on OK, and open the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SearchItem : BetterListItem
{
	public UILabel name;
	public UITexture avatar;
	public UITextureDynamic flag;
	public UITextureDynamic addButtonIcon;
	public UITextureDynamic gameIcon;
	public GameObject addButton;
	public GameObject profileButton;

	public IMUserSearch user;

	private int index = -1;
	private bool onlineStatusUpdate = false;

	/// <summary>
	/// Static placeholder taken from the first row's avatar material.
	/// </summary>
	static Material defaultAvatar = null;
	// The row's own avatar material, made once and given each new picture.
	private Material avatarMaterial;

	void Awake ()
	{
		base.Awake();
		if(defaultAvatar == null) 
			defaultAvatar = avatar.material;

		flag.defaultFile = "flags/flag_" + ConfigFile.defaultFlag;
	}

	void OnEnable () 
	{
		// Coroutines stop on disable, so an unfinished download's flag is cleared to let the next
		// Setup restart it.
		if(user != null && user.imageDownloading && !user.imageDownloaded) {
			user.imageDownloading = false;
		}
		
		if(user != null && user.imageDownloaded) {
			SetAvatar(user.image);
		}
	}

	void OnDisable () 
	{
		if(user != null && user.imageDownloading && !user.imageDownloaded) {
			user.imageDownloading = false;
		}
	}

	public void Setup (IMUserSearch iUser, int itemIndex) 
	{
		if(!inited) {
			Awake();
		}
		user = iUser;
		index = itemIndex;
		if(user != null) {
			transform.localScale = targetScale;
			name.text = user.name;

			// An empty country leaves the flag as it is.
			SetFlag(user.country);

			// Starts a download if none began, reuses a finished image, or shows the placeholder
			// while one is running.
			if(!user.imageDownloading) {
				SetAvatar(null);
				StartCoroutine(LoadMemberImageUrl(user));
			} else if(user.imageDownloaded) {
				SetAvatar(user.image);
			} else {
				SetAvatar(null);
			}

			if(gameIcon) {
				if(user.id.Contains("com.norvotor.driftwars")) {
					gameIcon.File = "pm_dw";
				} else if(user.id.Contains("DubaiDriftSteam")) {
					gameIcon.File = "pm_pc";
				} else {
					gameIcon.File = "pm_dd2";
				}
			}

			UpdateState();
		} else {
			transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
		}
	}

	void UpdateState () 
	{
	}

	/// <summary>
	/// Status 1 counts as pending, 4 as received, and 0, 3 or 6 allow a new request.
	/// </summary>
	public bool isFriendRequestPending (int status) 
	{
		return status == 1;
	}
	
	public bool isFriendRequestReceived (int status) 
	{
		return status == 4;
	}
	
	public bool canSendFriendRequest (int status) 
	{
		return status == 0 || status == 3 || status == 6;
	}

	IEnumerator LoadMemberImageUrl(IMUserSearch f){
		f.imageDownloading = true;
		WWWForm form = new WWWForm();
		form.AddField("userID",  f.id);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp",form);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){
			PlayerInfoReply reply = LitJson.JsonMapper.ToObject<PlayerInfoReply>(www.text);
			if(string.IsNullOrEmpty(reply.error)){
				f.country = reply.country_code;
				StartCoroutine(LoadMemberImage(f,reply.avatar_url));
			}
		}
	}

	IEnumerator LoadMemberImage(IMUserSearch mem,string image_url){
		if(string.IsNullOrEmpty(image_url)) {
			string id = utiles.GetFirstPartId(mem.id);
			string url = "https://www.googleapis.com/plus/v1/people/" + id + "?fields=image&key=" + GoogleAvatar.APIKey;
			WWW www = new WWW(url);
			yield return www;
			// Set before the error check, so a failed lookup is not retried and later Setup calls
			// show the placeholder.
			mem.imageDownloaded = true;
			if(string.IsNullOrEmpty(www.error)){
				GoogleImage av = LitJson.JsonMapper.ToObject<GoogleImage>(www.text);
				
				// A sz=50 size parameter in the returned URL becomes sz=32.
				imgsize = 32;
				av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
				
				www = new WWW(av.image.url);
				yield return www;
				if(string.IsNullOrEmpty(www.error)){
					// The texture goes to the row only if it still shows mem, but is always cached
					// on mem.
					if(ReferenceEquals(mem, user)) {
						SetAvatar(www.texture);
					}
					mem.image = www.texture;
				} else if(ReferenceEquals(mem, user)) {
					avatar.material = defaultAvatar;
				}
			} else if(ReferenceEquals(mem, user)) {
				avatar.material = defaultAvatar;
			}
		} else {
			WWW www = new WWW(image_url);
			yield return www;
			if(string.IsNullOrEmpty(www.error)){
				if(ReferenceEquals(mem, user)) {
					SetAvatar(www.texture);
				}
				mem.image = www.texture;
				mem.imageDownloaded = true;
			}
		}
	}

	void SetAvatar (Texture2D texture)
	{
		if(texture != null) {
			// Created on first use and reused; later pictures only swap its mainTexture.
			if(avatarMaterial == null)
				avatarMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			avatarMaterial.mainTexture = texture;
			avatar.material = avatarMaterial;
		} else {
			avatar.material = defaultAvatar;
		}
	}

	void SetFlag (string country_code)
	{
		if(!string.IsNullOrEmpty(country_code)) {
			flag.File = "flags/flag_" + country_code;
		}
	}

	void OnMessage ()
	{
		if(user == null)
			throw new ArgumentNullException();
		IMResponeFriend frnd = InboxManager.instance.GetFriendById(user.id);
		// A friend-list entry marked blocked gets a blocked notice instead of the message dialog.
		if(frnd != null && frnd.isBlocked) {
			// USER HAS BEEN BLOCKED
			GuiManager.PushGui(GuiManager.ShowUserIsBlockedMessage(gameObject, user.name), string.Empty);
			return;
		}
		GuiManager.PushGui(GuiManager.ShowPrivateMessage(gameObject, string.Empty, user.name), string.Empty);
	}

	void OnOK (string msg)
	{
		// The dialog is popped first, so a null user throws after it is gone.
		GuiManager.Pop();
		if(user == null)
			throw new ArgumentNullException();

		InboxManager.instance.SendIMessage(user.id, user.name, msg);
	}

	void OnCancel ()
	{
		GuiManager.Pop();
	}

	void OnViewProfile() {
		GameObject view = GuiManager.PushGui("FriendsProfile", string.Empty);
		UserInfo userInfo = view.GetComponentInChildren<UserInfo>();
		if(userInfo) {
			userInfo.LoadProfile(user.id);
		}
	}
}
