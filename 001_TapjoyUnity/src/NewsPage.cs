using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The news tab: the news items, the newest first, in the rows of its list; a row's click opens its
/// item (OpenNews with the item's id).
/// </summary>
public class NewsPage : MonoBehaviour
{
	public BetterList betterList;

	List<IMNews> news = new List<IMNews>();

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
		news = new List<IMNews>(InboxManager.instance.news);
		news.Reverse();
		betterList.DoFilling(news.Count);
	}

	// From the list: each row shows an item's title and opens it; a row past the end is hidden.
	void UpdateItems(int index)
	{
		UIButtonMessageParam[] rows = betterList.GetComponentsInChildren<UIButtonMessageParam>(true);
		for (int i = 0; i < rows.Length; i++)
		{
			int realIndex = index + i - 1;
			bool shown = realIndex >= 0 && realIndex < news.Count;
			rows[i].gameObject.SetActive(shown);
			if (!shown)
				continue;
			rows[i].parameter = news[realIndex].id;
			utiles.findChildByName<UILabel>(rows[i].gameObject, "label").text = news[realIndex].title;
		}
	}

	void OpenNews(string id)
	{
		IMNews item = news.Find(n => n.id == id);
		if (item != null)
			InboxUIHandler.instance.OpenNews(item);
	}
}
