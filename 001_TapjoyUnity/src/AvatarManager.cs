using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Holds the local player's avatar pictures, in the sizes the screens show; downloads pictures
/// through the DownloadManager and uploads the player's own to the game server
/// (upload_avatar.jsp, whose reply gives its address as a PlayerInfoReply does).
/// </summary>
public class AvatarManager : MonoBehaviour
{
	public enum AvatarSize
	{
		Medium,
		Large,
	}

	public enum CallBacks
	{
		UploadSucceeded,
		UploadFailed,
	}

	public static Texture2D myAvatarMedium;
	public static Texture2D myAvatarLarge;

	static AvatarManager instance;

	// Runs the uploads: made on first use and kept through level loads.
	static AvatarManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AvatarManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AvatarManager>();
			}
			return instance;
		}
	}

	/// <summary>The task's onDone gets the download, or the one already done for its url.</summary>
	public static DownloadTask DownloadImage(DownloadTask task)
	{
		return DownloadManager.MyDownload(task);
	}

	public static DownloadTask DownloadImage(string url, Action<DownloadTask> onDone)
	{
		return DownloadManager.Download(url, null, onDone);
	}

	/// <summary>Uploads the player's picture; once the server has it, it is the player's avatar.</summary>
	public static void UploadImage(Texture2D image, Action<CallBacks> onDone)
	{
		Instance.StartCoroutine(Instance.upload(image, onDone));
	}

	IEnumerator upload(Texture2D image, Action<CallBacks> onDone)
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddBinaryData("image", image.EncodeToPNG(), "avatar.png", "image/png");
		WWW www = new WWW(ConfigFile.SERVER_URL + "upload_avatar.jsp", form);
		yield return www;

		bool uploaded = false;
		if (string.IsNullOrEmpty(www.error))
		{
			PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(www.text);
			uploaded = string.IsNullOrEmpty(reply.error);
			if (!uploaded)
				Debug.LogError("upload avatar : " + reply.error);
		}
		else
		{
			Debug.LogError("upload avatar : " + www.error);
		}
		if (uploaded)
		{
			myAvatarLarge = image;
			myAvatarMedium = image;
		}
		if (onDone != null)
			onDone(uploaded ? CallBacks.UploadSucceeded : CallBacks.UploadFailed);
	}
}
