/*
 * Drives one recycled row of a friends/chat list. Setup binds an IMResponeFriend to the row and
 * fills its name, online dot, flag, avatar, unread badge and last message; Update, two
 * InboxManager events and two download coroutines keep it current afterwards. Downloaded country
 * and texture are written onto the friend object, so rows later bound to the same friend reuse
 * them instead of downloading again. Because rows are rebound while downloads are in flight, each
 * download step checks that the finished friend is still the bound one before touching this row's
 * UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InboxItem : BetterListItem
{
	public UILabel name;
	public UILabel shortMsg;
	public UILabel unreadCount;
	public UITexture avatar;
	public UITextureDynamic flag;
	public UITextureDynamic statusOff;
	public UITextureDynamic statusON;
	public UITextureDynamic statusAway;
	public UITextureDynamic unreadBg;
	public UITextureDynamic mute_icon;
	public UITextureDynamic gameIcon;
	public GameObject playButton;
	public GameObject deleteButton;

	/// <summary>
	/// Set by Setup; null marks an empty row whose height is collapsed to zero.
	/// </summary>
	public IMResponeFriend friend;

	private int index = -1;
	/// <summary>
	/// Set by the online-status event handler and consumed on the next Update.
	/// </summary>
	private bool onlineStatusUpdate = false;

	/// <summary>
	/// Static: taken from the first row's avatar material and shared by every row as the
	/// placeholder picture.
	/// </summary>
	static Material defaultAvatar = null;

	protected void Awake ()
	{
		base.Awake();
		if(defaultAvatar == null) 
			defaultAvatar = avatar.material;

		flag.defaultFile = "flags/flag_" + ConfigFile.defaultFlag;
	}

	protected void OnEnable ()
	{
		InboxManager.OnReceiveIMFriendOnline += OnReceiveIMFriendOnline;
		InboxManager.OnNewNotification += OnNewNotification;
		// Coroutines stop when the object is disabled, so a half-done download would keep
		// imageDownloading true for good; clearing it lets the next Setup start the download
		// again.
		if(friend != null && friend.imageDownloading && !friend.imageDownloaded) {
			friend.imageDownloading = false;
		}
		if(friend != null && friend.imageDownloaded) {
			SetAvatar(friend.image);
		}
	}
	
	protected void OnDisable ()
	{
		InboxManager.OnReceiveIMFriendOnline -= OnReceiveIMFriendOnline;
		InboxManager.OnNewNotification -= OnNewNotification;
		if(friend != null && friend.imageDownloading && !friend.imageDownloaded) {
			friend.imageDownloading = false;
		}
	}

	void OnChat ()
	{
		// The list's UpdateItemsTarget object is handed over as the page to show again when the
		// chat closes; the badge is refreshed after opening.
		InboxUIHandler.instance.OpenChat(friend, transform.parent.GetComponent<BetterList>().UpdateItemsTarget.gameObject);
		SetUnreadMessageCount();
	}

	void OnDelete ()
	{
		if(!NetworkChecker.CheckInternetConnection()) {
			return;
		}
		// Only opens a confirmation dialog given this row's GameObject; the deletion itself is in
		// _DoDelete.
		GuiManager.PushGui(GuiManager.ShowDeleteChatMessage(gameObject, friend.name), string.Empty);
	}

	void _DoDelete ()
	{
		InboxManager.instance.DeleteFriendChat(friend.friendID, friend.lastNewMsgTime);
		// The deleted friend is announced through OnReceiveIMFriends as a one-element list before
		// the inbox notification is cleared.
		if(InboxManager.OnReceiveIMFriends != null) {
			InboxManager.OnReceiveIMFriends(new List<IMResponeFriend>{friend});
		}
		InboxManager.instance.SetInboxNotification(false);
	}

	void SetUnreadMessageCount ()
	{
		// Cleared first so a null friend leaves an empty badge; a count of 3 shows "3" and turns
		// the background on, while 0 hides it.
		unreadCount.text = string.Empty;
		if(friend != null) {
			int count = friend.UnReadMessageCount;
			if(count > 0) {
				unreadCount.text = count.ToString("d");
				if(unreadBg) {
					unreadBg.gameObject.SetActive(true);
				}
			} else {
				if(unreadBg) {
					unreadBg.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Setup (IMResponeFriend ifriend, int itemIndex) 
	{
		// Runs Awake when inited is false, so the placeholder and default flag exist before the
		// row is filled.
		if(!inited) {
			Awake();
		}
		friend = ifriend;
		index = itemIndex;
		if(friend != null) {
			transform.localScale = targetScale;
			name.text = friend.name;
			UpdateOnlineStatus();

			if(friend.flagDownloaded) {
				SetFlag(friend.country);
			} else {
				SetFlag(ConfigFile.defaultFlag);
			}
			// Three avatar cases: no download started yet starts one with the placeholder showing;
			// a finished download (imageDownloading stays true after it) reuses friend.image; a
			// download still running shows the placeholder.
			if(!friend.imageDownloading) {
				SetAvatar(null);
				StartCoroutine(LoadMemberImageUrl(friend));
			} else if(friend.imageDownloaded) {
				SetAvatar(friend.image);
			} else {
				SetAvatar(null);
			}
			SetUnreadMessageCount();
			SetupOverride();

			// The game icon is chosen by a substring of the friend ID, with pm_dd2 when neither
			// matches.
			if(gameIcon) {
				if(friend.friendID.Contains("com.norvotor.driftwars")) {
					gameIcon.File = "pm_dw";
				} else if(friend.friendID.Contains("DubaiDriftSteam")) {
					gameIcon.File = "pm_pc";
				} else {
					gameIcon.File = "pm_dd2";
				}
			}

		} else {
			// An empty slot keeps its width but gets zero height, hiding it in the list.
			transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
		}
	}

	/// <summary>
	/// Called at the end of Setup; subclasses override it to skip the last message and mute icon.
	/// </summary>
	public virtual void SetupOverride () 
	{
		SetLastShortMessage();

		if(mute_icon != null && friend != null) {
			mute_icon.gameObject.SetActive(friend.isMute);
		}
	}

	void SetLastShortMessage () 
	{
		if(friend == null) {
			return;
		}
		IMMessage msg = InboxManager.instance.GetUserLastMessage(friend.friendID);
		if(msg != null && shortMsg != null) {
			shortMsg.text = msg.shortMessage;
		}
	}
	void UpdateOnlineStatus ()
	{
		if(friend == null) {
			statusON.gameObject.SetActive(false);
			statusOff.gameObject.SetActive(false);
			statusAway.gameObject.SetActive(false);
		} else {
			statusON.gameObject.SetActive(friend.isOnline);
			statusOff.gameObject.SetActive(!friend.isOnline);
			statusAway.gameObject.SetActive(false);
		}
	}

	void Update ()
	{
		// A status change from the event is applied here, on the next frame, rather than inside
		// the handler.
		if(onlineStatusUpdate) {
			onlineStatusUpdate = false;
			UpdateOnlineStatus();
		}
	}

	void OnReceiveIMFriendOnline (IMFriendOnline iMFriendOnline)
	{
		// Events for other friends are ignored; isOnline is written onto the shared friend object.
		if(iMFriendOnline != null && friend != null && friend.friendID.Equals(iMFriendOnline.friendID)) {
			friend.isOnline = iMFriendOnline.isOnline;
			onlineStatusUpdate = true;
		}
	}

	void OnNewNotification (int count, bool anim)
	{
		SetUnreadMessageCount();
		SetLastShortMessage();
	}

	/// <summary>
	/// First step of the avatar load: asks the game server for country and avatar URL, updates the
	/// flag, then chains LoadMemberImage. A failed request or error reply leaves imageDownloading
	/// true and imageDownloaded false, so no retry happens until OnEnable or OnDisable clears the
	/// flag.
	/// </summary>
	IEnumerator LoadMemberImageUrl(IMResponeFriend f) {
		f.imageDownloading = true;
		WWWForm form = new WWWForm();
		form.AddField("userID",  f.friendID);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp",form);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){

			PlayerInfoReply reply = LitJson.JsonMapper.ToObject<PlayerInfoReply>(www.text);
			if(string.IsNullOrEmpty(reply.error)){
				f.country = reply.country_code;
				f.flagDownloaded = true;
				if(ReferenceEquals(f, friend)) {
					SetFlag(f.country);
				}
				StartCoroutine(LoadMemberImage(f,reply.avatar_url));
			}
		}
	}

	IEnumerator LoadMemberImage(IMResponeFriend mem,string image_url){
		
		// PLAYER DO NOT HAVE IMAGE URL SO LOAD FROM GOOGLE+
		if(string.IsNullOrEmpty(image_url)) {
			string id = utiles.GetFirstPartId(mem.friendID);
			string url = "https://www.googleapis.com/plus/v1/people/" + id + "?fields=image&key=" + GoogleAvatar.APIKey;
			WWW www = new WWW(url);
			yield return www;
			// Marked downloaded as soon as the profile lookup returns, even on failure, so Setup
			// won't start another download for this friend and shows the placeholder instead.
			mem.imageDownloaded = true;
			if(string.IsNullOrEmpty(www.error)){
				GoogleImage av = LitJson.JsonMapper.ToObject<GoogleImage>(www.text);
				
				// imgsize 32 turns a sz=50 size parameter in the returned URL into sz=32.
				imgsize = 32;
				av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);

				WWW www2 = new WWW(av.image.url);
				yield return www2;
				if(string.IsNullOrEmpty(www2.error)){
					// Shown only when this row still holds mem; the texture is stored on mem
					// either way for reuse.
					if(ReferenceEquals(mem, friend)) {
						SetAvatar(www2.texture);
					}
					mem.image = www2.texture;
				} else {
					if(ReferenceEquals(mem, friend)) {
						avatar.material = defaultAvatar;
					}
				}
			} else {
				if(ReferenceEquals(mem, friend)) {
					avatar.material = defaultAvatar;
				}
			}
		} else {

			WWW www = new WWW(image_url);
			yield return www;
			if(string.IsNullOrEmpty(www.error)){
				if(ReferenceEquals(mem, friend)) {
					SetAvatar(www.texture);
				}
				mem.image = www.texture;
				// On this path imageDownloaded is set only on success; a failed direct download
				// leaves it false.
				mem.imageDownloaded = true;
			}
		}
	}

	void SetAvatar (Texture2D texture)
	{
		if(texture != null) {
			// A new material is built per texture; null falls back to the shared placeholder.
			Material mat = new Material(Shader.Find("Unlit/Transparent Colored"));
			mat.mainTexture = texture;
			avatar.material = mat;
		} else {
			avatar.material = defaultAvatar;
		}
	}
	
	void SetFlag (string country_code)
	{
		// An empty code leaves the current flag in place.
		if(!string.IsNullOrEmpty(country_code)) {
			flag.File = "flags/flag_" + country_code;
		}
	}

	public void OnViewProfile() {
		GameObject view = GuiManager.PushGui("FriendsProfile", string.Empty);
		UserInfo userInfo = view.GetComponentInChildren<UserInfo>();
		if(userInfo) {
			// The profile screen is only loaded when it contains a UserInfo.
			userInfo.LoadProfile(friend.friendID);
		}
	}
}
