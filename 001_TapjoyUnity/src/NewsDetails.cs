using UnityEngine;

/// <summary>
/// The inbox page that shows one news item in full.
/// </summary>
public class NewsDetails : MonoBehaviour
{
	public UILabel title;
	public UILabel message;

	public void Setup(IMNews news)
	{
		gameObject.SetActive(true);
		title.text = news.title;
		message.text = news.message;
	}
}
