/*
 * Keeps a heartbeat going to the information server for the whole session. The object survives
 * scene loads, and a coroutine repeatedly posts userID and bundle, then waits the refresh interval
 * the server returns.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;

public class PlayerHeartbeat : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(wwwHeartBeat());
    }
    public class PlayerHeartReply { public int refresh; public string error;}

    IEnumerator wwwHeartBeat()
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("bundle", GameConfig.bundleIdentifier);

        // The interval starts at 60 s and changes only when a reply parses and its error is empty.
        // Parse exceptions are logged, and the loop keeps the previous interval.
        int temp_refreshInterval = 60;

        while (true)
        {
            WWW www = new WWW(ConfigFile.InformationServer + "heart_beat.jsp", form);
            yield return www;
            try
            {
                if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
                {
                    PlayerHeartReply reply = JsonMapper.ToObject<PlayerHeartReply>(www.text);
                    if (string.IsNullOrEmpty(reply.error))
                    {
                        temp_refreshInterval = reply.refresh;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            yield return new WaitForSeconds(temp_refreshInterval);
        }
    }
}
