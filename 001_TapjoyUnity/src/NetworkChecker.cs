using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Boot object: holds the name of the garage scene that the game loads first and returns to, and
/// signs the player in to the game server (the platform user's id and the server's access token),
/// which also tells whether the game is online; once signed in it fetches the player's config
/// (the ban).
/// </summary>
public class NetworkChecker : MonoBehaviour
{
	public static NetworkChecker Instance;

	public static string sceneToLoad = "Garage";

	public delegate void _SignInCallBack();
	public static event _SignInCallBack SignInCallBack;

	// Whether the game server answered the last sign-in.
	static bool online = true;
	public float retryInterval = 10f;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (Social.localUser.authenticated)
			AskSignIn();
	}

	public static bool IsGarage(string levelName)
	{
		return levelName == sceneToLoad;
	}

	public static bool CheckInternetConnection()
	{
		return online;
	}

	/// <summary>
	/// Signs the platform user in to the game server, again every retryInterval seconds while the
	/// server cannot be reached.
	/// </summary>
	public void AskSignIn()
	{
		StopCoroutine("signIn");
		StartCoroutine("signIn");
	}

	IEnumerator signIn()
	{
		if (!Social.localUser.authenticated)
			yield break;
		while (true)
		{
			WWWForm form = new WWWForm();
			form.AddField("userID", Social.localUser.id);
			form.AddField("name", Social.localUser.userName);
			form.AddField("bundle", GameConfig.bundleIdentifier);
			WWW www = new WWW(ConfigFile.SERVER_URL + "sign_in.jsp", form);
			yield return www;
			online = string.IsNullOrEmpty(www.error);
			if (online)
			{
				SignInReply reply = JsonMapper.ToObject<SignInReply>(www.text);
				if (!string.IsNullOrEmpty(reply.error))
				{
					Debug.LogError("sign in : " + reply.error);
					yield break;
				}
				ConfigFile.UserId = Social.localUser.id;
				ConfigFile.UserToken = reply.accessToken;
				// Every page shows one name: the signed-in user's until the player picks another.
				if (PlayerPrefsWrapper.GetString("playerName").Length == 0)
					PlayerPrefsWrapper.SetString("playerName", Social.localUser.userName);
				PlayerConfig.GetPlayerConfig(ConfigFile.UserId);
				if (SignInCallBack != null)
					SignInCallBack();
				yield break;
			}
			yield return new WaitForSeconds(retryInterval);
		}
	}
}
