using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Asks the game server for a session token that lets the signed-in player into an online room,
/// with the paid extras the player owns. The reply (or the network error) goes to the caller's
/// named method as a TokenReply.
/// </summary>
public class InAppRecieptManager : MonoBehaviour
{
	public static void GiveMeToken(GameObject target, string callback, string extraData = "")
	{
		GameObject go = new GameObject("InAppRecieptManager");
		InAppRecieptManager manager = go.AddComponent<InAppRecieptManager>();
		manager.StartCoroutine(manager.getToken(target, callback, extraData));
	}

	IEnumerator getToken(GameObject target, string callback, string extraData)
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("extraData", extraData ?? string.Empty);
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_token.jsp", form);
		yield return www;

		TokenReply reply;
		if (string.IsNullOrEmpty(www.error))
			reply = JsonMapper.ToObject<TokenReply>(www.text);
		else
		{
			reply = new TokenReply();
			reply.Error = www.error;
		}
		if (target != null)
			target.SendMessage(callback, reply, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
