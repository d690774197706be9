using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Loads the cached word filter at startup, then asks the server for a newer list and retries every
/// few seconds while the request fails.
/// </summary>
public class ChatFilter : MonoBehaviour
{
    public static ChatFilter Instance = null;
    /// <summary>
    /// Keys are lower-case words and values are the replacement text; lookups lower-case each typed
    /// word before matching.
    /// </summary>
    public Dictionary<string, string> filter = new Dictionary<string, string>();
    string filePath
    {
        get
        {
            return Application.persistentDataPath + "/filter_list.txt";
        }
    }

    float repeat_interval = 5f;

	void Awake()
	{
        Instance = this;
        // The cache is written encrypted by getWords, so it has to be decrypted before parsing;
        // without a cache, or with a damaged one, the filter stays empty until the server answers,
        // and a damaged one's timestamp is dropped so the whole list is asked for.
        if (System.IO.File.Exists(filePath))
        {
            try
            {
                string text = System.IO.File.ReadAllText(filePath);
                string text1 = Encrypt.DecryptString(text);
                Filter wordList = JsonMapper.ToObject<Filter>(text1);
                filter = new Dictionary<string, string>(wordList.filter_list);
            }
            catch (Exception exeption)
            {
                Debug.LogException(exeption);
                PlayerPrefs.DeleteKey("filter_list_timestamp");
            }
        }
        StartCoroutine(getWords());
    }

    public string ProcessText(string input)
    {
        // Null, empty or whitespace-only input all come back as an empty string.
        if (string.IsNullOrEmpty(input) || input.Trim().Length == 0)
        {
            return string.Empty;
        }
        // Splits on single spaces only, so a word joined to punctuation or a tab does not match a
        // key.
        string[] words = input.Split(' ');
        for (int i = 0; i < words.Length; i++)
        {
            string lowerWord = words[i].ToLower();
            if (filter.ContainsKey(lowerWord))
            {
                // Only the listed word itself is swapped, not the same letters inside longer words.
                words[i] = filter[lowerWord];
            }
        }
        return string.Join(" ", words);
    }
    IEnumerator getWords()
    {
        WWWForm form = new WWWForm();
        // Sends the last stored update time, so the server can answer that nothing changed; "0"
        // asks for the full list.
        form.AddField("time", PlayerPrefs.GetString("filter_list_timestamp", "0"));
        WWW request = new WWW(ConfigFile.REVIEW_SERVER_URL + "get_word_filter.jsp", form);
        yield return request;

        if (string.IsNullOrEmpty(request.error))
        {
            try
            {
                Filter f = JsonMapper.ToObject<Filter>(request.text);
                // Only a reply marked new replaces the in-memory list, the cache file and the
                // stored timestamp, which keeps all three in step.
                if (f.is_new)
                {
                    filter = new Dictionary<string, string>(f.filter_list);
                    string text2 = Encrypt.EncryptString(request.text);
                    System.IO.File.WriteAllText(filePath, text2);
                    PlayerPrefs.SetString("filter_list_timestamp", f.update_time);
                }
            }
            catch (Exception exeption)
            {
                Debug.LogException(exeption);
            }
        }
        else
        {
            Debug.LogError(request.error);
            // Waits repeat_interval seconds (5) before starting a fresh request.
            yield return new WaitForSeconds(repeat_interval);
            StopCoroutine(getWords());
            StartCoroutine(getWords());
        }
    }
}
