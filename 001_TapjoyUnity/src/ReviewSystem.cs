using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// The player reviews panel: it rates the player whose profile is shown (post_review.jsp), and the
/// reply, with the player's new average, goes to OnPostReview.
/// </summary>
public class ReviewSystem : MonoBehaviour
{
	public static ReviewSystem Instance;

	public delegate void _OnPostReview(PostReviewReply reply);
	public static event _OnPostReview OnPostReview;

	public GameObject gui;

	string playerId;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Shows the panel for the player.</summary>
	public void Load(string playerId)
	{
		this.playerId = playerId;
		gui.SetActive(true);
	}

	public void Hide()
	{
		gui.SetActive(false);
	}

	// Sent by the panel's star buttons with the rating, from "1" to "5".
	void PostReview(string rating)
	{
		StartCoroutine(post(rating));
	}

	IEnumerator post(string rating)
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("token", ConfigFile.UserToken);
		form.AddField("to", playerId);
		form.AddField("rating", rating);
		WWW www = new WWW(ConfigFile.REVIEW_SERVER_URL + "post_review.jsp", form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			yield break;
		}
		PostReviewReply reply = JsonMapper.ToObject<PostReviewReply>(www.text);
		if (!string.IsNullOrEmpty(reply.error))
			Debug.LogError("post review : " + reply.error);
		Hide();
		if (OnPostReview != null)
			OnPostReview(reply);
	}
}
