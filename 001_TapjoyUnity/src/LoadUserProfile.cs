/*
 * Shows a friend's large avatar and online status on a profile view. Setup uses the friend's
 * cached bigImage or starts a two-step download, game server for the avatar URL and then the
 * image, storing the result back on the friend. Online changes arrive through InboxManager while
 * enabled and are applied in Update. Disabling drops the friend, so Setup must run again before
 * OnClick.
 */
using UnityEngine;
using System.Collections;

public class LoadUserProfile : MonoBehaviour {

	public UITexture avatar;
	public UITextureDynamic statusOff;
	public UITextureDynamic statusON;
	public UITextureDynamic statusAway;

	private bool onlineStatusUpdate = false;

	public Material defaultAvatar;
	/// <summary>
	/// At 50 the Replace of sz=50 leaves the avatar URL unchanged.
	/// </summary>
	int imgsize = 50;

	// Use this for initialization
	void Start () {
	
	}
	
	private IMResponeFriend friend;
	/// <summary>
	/// f must not be null, since bigImage is read right away.
	/// </summary>
	public void Setup(IMResponeFriend f) {
		friend = f;

		if(friend.bigImage != null) {
			SetAvatar(friend.bigImage);
		} else {
			SetAvatar(null);
			StartCoroutine(LoadMemberImageUrl(friend));
		}

		UpdateOnlineStatus();
	}

	void OnEnable () {
		InboxManager.OnReceiveIMFriendOnline += OnReceiveIMFriendOnline;
	}

	void OnDisable () {
		InboxManager.OnReceiveIMFriendOnline -= OnReceiveIMFriendOnline;
		friend = null;
	}

	void OnClick() {
		Debug.Log ("OnUserProfile : Clicked");

		GameObject view = GuiManager.PushGui("FriendsProfile", string.Empty);
		UserInfo userInfo = view.GetComponentInChildren<UserInfo>();
		if(userInfo) {
			userInfo.LoadProfile(friend.friendID);
		}
	}

	public void UpdateOnlineStatus () {
		// All three indicators are hidden when there is no friend or no connection.
		if(friend == null || !NetworkChecker.CheckInternetConnection()) {
			statusON.gameObject.SetActive(false);
			statusOff.gameObject.SetActive(false);
			statusAway.gameObject.SetActive(false);
		} else {
			statusON.gameObject.SetActive(friend.isOnline);
			statusOff.gameObject.SetActive(!friend.isOnline);
			statusAway.gameObject.SetActive(false);
		}
	}

	void Update () {
		if(onlineStatusUpdate) {
			onlineStatusUpdate = false;
			UpdateOnlineStatus();
		}
	}

	void OnReceiveIMFriendOnline (IMFriendOnline iMFriendOnline) {
		if(iMFriendOnline != null && friend != null && friend.friendID.Equals(iMFriendOnline.friendID)) {
			friend.isOnline = iMFriendOnline.isOnline;
			onlineStatusUpdate = true;
		}
	}

	IEnumerator LoadMemberImageUrl(IMResponeFriend f){
		WWWForm form = new WWWForm();
		form.AddField("userID",  f.friendID);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp",form);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){
			// WE GET PLAYER INFO SUCCESS
			PlayerInfoReply reply = LitJson.JsonMapper.ToObject<PlayerInfoReply>(www.text);
			// An error reply or failed request leaves the placeholder avatar showing.
			if(string.IsNullOrEmpty(reply.error)){
				StartCoroutine(LoadMemberImage(f,reply.avatar_url));
			}
		}
	}

	IEnumerator LoadMemberImage(IMResponeFriend mem,string image_url){
		
		// Without an avatar URL the friend ID goes into the profile lookup as it is.
		if(string.IsNullOrEmpty(image_url)) {
			string url = "https://www.googleapis.com/plus/v1/people/" + mem.friendID + "?fields=image&key=" + GoogleAvatar.APIKey;
			WWW www = new WWW(url);
			yield return www;
			if(string.IsNullOrEmpty(www.error)){
				GoogleImage av = LitJson.JsonMapper.ToObject<GoogleImage>(www.text);
				
				av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
				
				www = new WWW(av.image.url);
				yield return www;
				if(string.IsNullOrEmpty(www.error)){
					SetAvatar(www.texture);
					// Unlike the list rows, the texture is applied without checking that the
					// friend is still the bound one.
					mem.bigImage = www.texture;
				}
			}
		} else {
			WWW www = new WWW(image_url);
			yield return www;
			if(string.IsNullOrEmpty(www.error)){
				SetAvatar(www.texture);
				mem.bigImage = www.texture;
			}
		}
	}

	void SetAvatar (Texture2D texture)
	{
		if(texture != null) {
			Material mat = new Material(Shader.Find("Unlit/Transparent Colored"));
			mat.mainTexture = texture;
			avatar.material = mat;
		} else {
			avatar.material = defaultAvatar;
		}
	}

}
