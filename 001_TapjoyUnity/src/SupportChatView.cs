/*
 * Runs a support chat. On a timer it posts the player's id, name, email, received-message count
 * and any typed message, then appends the returned messages. Each message is stored after as many
 * null placeholders as its extra lines, so a long message spans several list positions. A pool of
 * rowsCount + 2 icons is recycled: Drag turns deltas into a top index and leftover offset, and
 * updateMessagesList places the icons from there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupportChatView : MonoBehaviour
{
	public class SupportMessage
	{
		public string Message;
		public string Time;
		public string AdminName;
		public long TimeInSeconds;
		/// <summary>
		/// Rows beyond the first that the message needs, measured on children[0]; previewsLines is
		/// the sum of this value over earlier messages.
		/// </summary>
		public int linesCount;
		public int previewsLines;
	}
	class SupportRespond
	{
		public SupportMessage[] Messages;
		public int NextUpdate;
		public bool Reset;
		public string Error;
	}
	//		attributes
	public static SupportChatView instance;
	public string DownLoadedText;
	public List<SupportChatIcon> children = new List<SupportChatIcon>();
	/// <summary>
	/// Reset by DoFilling to the list length including placeholders; realCount counts only real
	/// messages.
	/// </summary>
	public int count = 100;
	public int rowsCount = 5;
	public UIInputDynamic userInput;
	public Vector2 uiScale = Vector2.one;
	/// <summary>
	/// List position of the top visible row, kept within 0..count - rowsCount by Drag.
	/// </summary>
	public int index;
	public float updateInterval = 5.0f;
	public float updateTimer;
	public int realCount;
	public List<SupportMessage> supportMessages = new List<SupportMessage>();
	public GameObject iconPrefab;
	public Vector3 cellSize;
	private GuiManager gui;
	//		helpers
	private string userInputMsg = string.Empty;
	private bool downloadingNews;
	public bool selectedIsNull;

	void Awake()
	{
		instance = this;
		updateTimer = updateInterval;
		StartCoroutine(NetworkLobby.getServerTime());
	}

	// Use this for initialization
	void Start()
	{
		SupportChatIcon[] icons = GetComponentsInChildren<SupportChatIcon>();
		for (int i = 0; i < icons.Length; i++)
		{
			DestroyImmediate(icons[i].gameObject, true);
		}
		children.Clear();
		// The extra icons cover the row just above index, which updateMessagesList also fills, and
		// one more below.
		for (int i = 0; i < rowsCount + 2; i++)
		{
			GameObject go = Instantiate(iconPrefab) as GameObject;
			go.name = iconPrefab.name + (i + 1);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(cellSize.x, -cellSize.y * i, 0);
			children.Add(go.GetComponent<SupportChatIcon>());
			UIPanel pan = go.GetComponent<UIPanel>();
			if (pan)
			{
				DestroyImmediate(go.GetComponent<UIPanel>(), true);
			}
		}
	}

	void OnEnable()
	{
		updateTimer = updateInterval;
		downloadingNews = false;
	}

	void OnDisable()
	{
		StopCoroutine("SendUserText");
	}

	void DoSend()
	{
		if (!string.IsNullOrEmpty(userInput.text))
		{
			userInputMsg = userInput.text;
			userInput.text = string.Empty;
			// The message goes out on the next Update; if a request is running, its completion
			// resets the timer and the message waits a full interval.
			updateTimer = updateInterval;
		}
	}

	void updateMessagesList()
	{
		int i = index - 1;
		int j = -1;
		for (int childrenIndex = 0; childrenIndex < children.Count; childrenIndex++)
		{
			if (supportMessages.Count > i && i >= 0)
			{
				SupportMessage msg = supportMessages[i];
				if (msg == null)
				{
					// Placeholders consume a list position and a row step without using an icon,
					// because childrenIndex is stepped back.
					childrenIndex--;
				}
				else
				{
					children[childrenIndex].setSupportMessage(msg, i + 1);
					// With linesCount 2 and previewsLines 3 the y is -cellSize.y * (j - 1) plus 4
					// * cellSize.z.
					float lastLineShifting = msg.previewsLines * cellSize.z;
					float curentStageShifting = msg.linesCount * 0.5f * cellSize.z;
					children[childrenIndex].transform.localPosition = new Vector3(cellSize.x, -cellSize.y * (j - msg.linesCount * 0.5f) + curentStageShifting + lastLineShifting, children[childrenIndex].transform.localPosition.z);
				}
			}
			else
			{
				children[childrenIndex].setSupportMessage(null, i + 1);
			}
			i++;
			j++;
		}
	}

	private void DoFilling()
	{
		realCount = 0;
		for (int i = 0; i < supportMessages.Count; i++)
		{
			if (supportMessages[i] != null)
			{
				realCount++;
			}
		}
		count = supportMessages.Count;
		Drag(Vector2.zero);
	}

	IEnumerator SendUserText()
	{
		WWWForm form = new WWWForm();
		string playerName = PlayerPrefsWrapper.GetString("playerName", "NoName!!");
		string playerEmail = PlayerPrefsWrapper.GetString("playerEmail", "NoEmail!!");
		string userId = ConfigFile.UserId;
		form.AddField("userID", userId);
		form.AddField("playerName", playerName);
		form.AddField("playerEmail", playerEmail);
		form.AddField("from", realCount);
		if (!string.IsNullOrEmpty(userInputMsg))
		{
			form.AddField("message", userInputMsg);
			userInputMsg = string.Empty;
		}
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.InformationServer + "PostSupport", form);
		yield return www;
		if (www != null && www.isDone)
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("news error " + www.error);
			}
			else
			{
				if (string.IsNullOrEmpty(www.text))
				{
					Debug.LogError("error Unexpected unswer from server!");
				}
				else
				{
					DownLoadedText = www.text;
					SupportRespond reply = LitJson.JsonMapper.ToObject<SupportRespond>(DownLoadedText);
					updateInterval = reply.NextUpdate;
					// A reset drops all stored messages and returns the view to the top.
					if (reply.Reset)
					{
						supportMessages.Clear();
						DoFilling();
						index = count - rowsCount;
						Drag(new Vector2(1000, 1000));
					}
					// The reply must carry a Messages array, even an empty one, or Length throws.
					if (reply.Messages.Length != 0)
					{
						for (int m = 0; m < reply.Messages.Length; m++)
						{
							reply.Messages[m].TimeInSeconds = long.Parse(reply.Messages[m].Time) / 1000L;
							// children[0] is used only to read the line count it reports for each
							// message; Drag redraws the list afterwards.
							children[0].setSupportMessage(reply.Messages[m], m);
							reply.Messages[m].linesCount = mathUtiles.ToInt(children[0].linesCount-1);
						}
						supportMessages.AddRange(reply.Messages);
						List<SupportMessage> tempMessages = new List<SupportMessage>();
						int totalLines = 0;
						// Old placeholders are skipped and fresh ones inserted, so A with 2 extra
						// lines then B with 0 gives [null, null, A, B], previewsLines 0 and 2.
						for (int i = 0; i < supportMessages.Count; i++)
						{
							if (supportMessages[i] == null)
							{
								continue;
							}
							for (int j = 0; j < supportMessages[i].linesCount; j++)
							{
								tempMessages.Add(null);
							}
							tempMessages.Add(supportMessages[i]);
							supportMessages[i].previewsLines = totalLines;
							totalLines += supportMessages[i].linesCount;
						}
						supportMessages.Clear();
						supportMessages.AddRange(tempMessages);
						DoFilling();
						// Index at the end plus a large drag scrolls to the newest rows, where the
						// offset is clamped to zero.
						index = count - rowsCount;
						Drag(new Vector2(1000, 1000));
					}
				}
			}
			www = null;
		}
		downloadingNews = false;
		updateTimer = 0;
	}

	public void Update()
	{
		if (!downloadingNews)
		{
			updateTimer += Time.deltaTime;
			if (updateTimer > updateInterval)
			{
				downloadingNews = true;
				StartCoroutine(SendUserText());
			}
		}
	}

	public void Drag(Vector2 delta)
	{
		Vector2 offset = Vector2.Scale(delta, uiScale);
		float offsetY = transform.localPosition.y + offset.y;
		if (count > rowsCount)
		{
			// Each pass moves one row and pulls the offset one cell toward zero; e.g. cellSize.y
			// 40 and offsetY 100 step index twice and leave 20.
			while (Mathf.Abs(offsetY) > cellSize.y)
			{
				int oldIndex = index;
				index = Mathf.Clamp(index + (offsetY > 0f ? 1 : -1), 0, count - rowsCount);
				int delt = index - oldIndex;
				if (delt != 0)
				{
					oldIndex = Mathf.Clamp(index, 0, count - rowsCount);
					selectedIsNull = supportMessages[oldIndex] == null;
					// The icon order rotates only when the new top entry is a real message, not a
					// placeholder.
					if (supportMessages[oldIndex] != null)
					{
						if (delt > 0)
						{
							SupportChatIcon u = children[0];
							children.Remove(u);
							children.Add(u);
						}
						else
						{
							SupportChatIcon u = children[children.Count - 1];
							children.Remove(u);
							children.Insert(0, u);
						}
					}
				}
				offsetY = Mathf.MoveTowards(offsetY, 0f, cellSize.y);
			}
			if (index == 0)
			{
				offsetY = Mathf.Max(offsetY, 0f);
			}
			if (index >= count - rowsCount)
			{
				offsetY = Mathf.Min(offsetY, 0f);
			}
		}
		else
		{
			index = 0;
			offsetY = 0f;
		}
		transform.localPosition = new Vector3(transform.localPosition.x, offsetY, transform.localPosition.z);
		updateMessagesList();
	}

	public void Scroll(float delta)
	{
	}

}
