/*
 * Fetches the daily XP reward from the server and shows it when there is one. Awake finds and
 * hides the camera object, and Start runs the request coroutine only for an authenticated local
 * user. The coroutine posts the user id, access token and bundle identifier, waits within the time
 * limit and parses the JSON reply into a DailyXpReply. A positive reward fills the texture and
 * label and activates the camera; Close hides it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class DailyXPReward : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait for the reply, counted down once per second while polling; zero or less
    /// waits with no limit.
    /// </summary>
    float timeLimit = 5f;
    public DailyXPReward Instance;
    public GameObject CameraObj;
    public UITextureDynamic texture;
    public UILabelDynamic Label;

    public bool testing;

    void Awake()
    {
        Instance = this;

        if (CameraObj == null)
            CameraObj = utiles.findChildByName(gameObject, "Camera", false );
        // Hidden at start so the reward only appears after SetupDailyRewardXP runs.
        CameraObj.SetActive(false);

        if (texture == null)
            texture = utiles.findChildByName<UITextureDynamic>(this, "background");
    }

	// Use this for initialization
	void Start ()
    {
        if (Social.localUser.authenticated)
        {
        	StartCoroutine (GetDailyXpReward());
        }
    }

    public IEnumerator GetDailyXpReward()
    {
		string uid = string.Empty;

        // Checked again because the coroutine is public and can be started from elsewhere than
        // Start.
        if (Social.localUser.authenticated)
        {
            uid = ConfigFile.UserId;
        }
		else
		{
			Debug.LogError("User is not authenticated, returning from GetDailyXpReward");
			yield break;
		}
	
		// request the server
		WWWForm form = new WWWForm ();
		form.AddField ("userID", uid);
		form.AddField ("accessToken", ConfigFile.UserToken);
		form.AddField ("bundle", GameConfig.bundleIdentifier);

        string error = string.Empty;
        var www = new WWW(ConfigFile.SERVER_URL + "get_daily_xp.jsp", form);

        // With no limit the coroutine waits for the request to finish on its own.
        if (timeLimit <= 0)
        {
            yield return www;
            error = www.error;
        }
        else
        {
            // Execute request
            while (!www.isDone)
            {
                // Example: with 5, each pass waits one second; a request done after three seconds
                // ends the loop through isDone, and one still running after five passes ends it
                // through the break.
                timeLimit--;
                yield return new WaitForSeconds(1);
                if (timeLimit <= 0)
                {
                    break;
                }
            }
            // A request still not done when the loop stops has run out of time.
            if (!www.isDone)
            {
                error = "time limit";
            }
            else
            {
                error = www.error;
            }
        }
  

		if (string.IsNullOrEmpty (error)) 
		{
			try 
			{
				DailyXpReply dailyXp = JsonMapper.ToObject<DailyXpReply>(www.text);
	            if (string.IsNullOrEmpty(dailyXp.Error))
	            {
	                // Only a positive reward shows the UI, but the day counts are stored for every
	                // reply whose Error is empty.
	                if (dailyXp.RewardXP > 0)
	                {
	                   SetupDailyRewardXP(dailyXp);
	                }
	
		            PlayerPrefsWrapper.SetInt("RewardDays", dailyXp.RewardDays);
		            PlayerPrefsWrapper.SetInt("ConsecutiveDays", dailyXp.ConsecutiveDays);
	            }
	            else
	            {
					Debug.LogError(dailyXp.Error);
	            }
				
			} 
			catch (Exception e)
			{
				// Parse or setup failures are logged here instead of ending the coroutine with an
				// exception.
				Debug.LogException(e);
			}
		} 
		else 
		{
			Debug.LogError (error);
		}
 
    }

    void SetupDailyRewardXP(DailyXpReply dailyXp)
    {
       if (dailyXp == null)
		       throw new ArgumentNullException("dailyXp");

       if (!string.IsNullOrEmpty(dailyXp.Image))
       {
           texture.File = dailyXp.Image;
       }

       if (!string.IsNullOrEmpty(dailyXp.Text))
       {
           Label.TextKey = dailyXp.Text;
       }

        CameraObj.SetActive(true);
    }

    void Close()
    {
        CameraObj.SetActive(false);
    }


}
