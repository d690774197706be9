/*
 * Polls the information server for the number of unread support replies and shows that count on a
 * badge, but only while no SupportChatView exists. Update advances a timer and starts one request
 * at a time. The request's reply sets the badge and the next poll interval, then resets the timer.
 */
using UnityEngine;
using System.Collections;

public class SupportChatChecker : MonoBehaviour
{
	class UnreadReply
	{
		public string Error;
		public int Unread;
		public int NextUpdate;
	}
	//		attributes
	public UILabel chatCountLabel;
	public GameObject guiObject;
	public float updateInterval = 5.0f;
	public float updateTimer;
	public int unreadCount;
	public string DownLoadedText;
	private SupportChatView suportViewer;
	private bool downloadingNews;

	// Use this for initialization
	void Awake()
	{
		// Starting at the full interval makes the first poll happen on the first Update.
		updateTimer = updateInterval;
		if (guiObject == null)
		{
			guiObject = transform.GetChild(0).gameObject;
		}
		guiObject.SetActive(false);
	}

	void Start()
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	void DoSend()
	{
	}

	IEnumerator checkForNewSupport()
	{
		WWWForm form = new WWWForm();
		string playerName = PlayerPrefsWrapper.GetString("playerName", "NoName!!");
		string userId = ConfigFile.UserId;
		form.AddField("userID",userId);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.InformationServer + "UnreadSupport", form);
		yield return www;
		if (www != null && www.isDone)
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("support error " + www.error);
			}
			else
			{
				if (string.IsNullOrEmpty(www.text))
				{
					guiObject.SetActive(false);
				}
				else
				{
					DownLoadedText = www.text;
					UnreadReply reply = LitJson.JsonMapper.ToObject<UnreadReply>(DownLoadedText);
					// NextUpdate, compared by Update against accumulated seconds, replaces the
					// interval; the badge shows only for a nonzero count.
					updateInterval = reply.NextUpdate;
					unreadCount = reply.Unread;
					chatCountLabel.text = unreadCount + string.Empty;
					guiObject.SetActive(unreadCount != 0);
				}
			}
			www = null;
		}
		downloadingNews = false;
		// Runs after errors too, so the next poll waits a full interval either way.
		updateTimer = 0;
	}

	public void Update()
	{
		if (SupportChatView.instance)
		{
			// Once the view appears the badge is hidden, and polling stays off while the view
			// exists.
			if (suportViewer == null)
			{
				suportViewer = SupportChatView.instance;
				guiObject.SetActive(false);
				StopCoroutine("checkForNewSupport");
				downloadingNews = false;
			}
		}
		else
		{
			if (!downloadingNews)
			{
				updateTimer += Time.deltaTime;
				if (updateTimer > updateInterval)
				{
					downloadingNews = true;
					StartCoroutine(checkForNewSupport());
				}
			}
		}
	}
}
