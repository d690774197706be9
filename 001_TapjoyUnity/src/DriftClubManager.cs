/*
 * Keeps the player's drift club state in sync with a remote server through Unity WWW form posts,
 * each run as a coroutine started by a public method. Most requests carry the user ID, access
 * token and bundle identifier, usually with a NoAuth flag, and most replies are parsed with
 * LitJson into a reply object whose error field decides success. Two Invoke loops reschedule
 * themselves: one checks whether the club data changed and, if it did, runs the full club-info
 * fetch that rebuilds ownedClub and joinedClub; the other repeats the last club search. Most calls
 * that change club data end with Refresh, so the info fetch redraws the open club screen and
 * restarts the change-check loop. Entering a garage level starts this cycle, and any other level
 * cancels the loops and coroutines.
 */
using UnityEngine;
using System.Collections;

using System;

using LitJson;

using System.Collections.Generic;

public class DriftClubManager : MonoBehaviour 
{
	private static DriftClubManager _instance;
	/// <summary>
	/// Looks the component up with FindObjectOfType on first access and caches it. If none exists
	/// the getter returns null and searches again on the next call.
	/// </summary>
	public static DriftClubManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<DriftClubManager>();
			}
						
			return _instance;
		}
	}
	
    /// <summary>
    /// Purchase flags. A successful club creation clears boughtClub, and a successful event create
    /// or upgrade clears the three event flags.
    /// </summary>
    public static bool boughtClub = false;
    public static bool boughtEventPremium = false;
    public static bool boughtEventGold = false;
    public static bool boughtEventPlatinum = false;
    /// <summary>
    /// Static callback slots invoked after create or upgrade requests with an error string, which
    /// is null or empty when the request succeeded.
    /// </summary>
    public static _OnCreateClub OnCreateClub;
    public static _OnCreateEvent OnCreateEvent;
	/// <summary>
	/// Replaced as a whole by each search reply that carries a new update time. Entries keep their
	/// local image, country and download state across replacements, matched by club ID.
	/// </summary>
	public List<DriftClub> availableDriftClubs = new List<DriftClub>();
	public List<GetScorePlayer3> eventResults = new List<GetScorePlayer3>();
	/// <summary>
	/// Holds the request of the last coroutine that assigned it, so isCooking reflects only those
	/// calls. The change check, the search and the connectivity probe use local WWW objects and
	/// never appear here.
	/// </summary>
	private WWW www;
	private bool alreadyLoaded;
	
	public DriftClubInfo joinedClub;
	public DriftClubInfo ownedClub;

	/// <summary>
	/// Server timestamps of the last seen club and search data. A change in club_updateTime
	/// triggers a full club-info fetch.
	/// </summary>
	public long club_updateTime;
	public long search_updateTime;
	/// <summary>
	/// Polling periods in milliseconds, replaced by server replies. They are integer-divided by
	/// 1000 before Invoke, so the default 10000 gives 10 seconds and a reply of 1500 gives 1
	/// second.
	/// </summary>
	public long club_refreshInterval = 10000L;
	public long search_refreshInterval = 10000L;
	
	/// <summary>
	/// True only while a request stored in www is still in flight. False when none has been started
	/// or the last one has finished.
	/// </summary>
	public bool isCooking()
	{
		if(www != null && !www.isDone)
			return true;

		return false;
	}

    /// <summary>
    /// Unity calls this after each scene load, and init decides from the new level whether club
    /// polling should run.
    /// </summary>
    void OnLevelWasLoaded(int level)
    { 
		init();
    }

    void init()
    {
        // A garage scene starts a full club fetch, which schedules the change-check loop. Any
        // other scene stops both poll timers and every coroutine on this component, and clears www
        // so isCooking reports false.
        if (NetworkChecker.IsGarage(Application.loadedLevelName))
        {
            Refresh();
            alreadyLoaded = true;
        }
        else
        {
            Stop_SearchClub();
            Stop_ClubCheck();
            StopAllCoroutines();
			www = null;
			alreadyLoaded = false;
        }
	}

    void OnEnable()
    {
        // Subscribes only while enabled, so a sign-in triggers a club refresh. OnDisable removes
        // the handler so the static event stops calling this component.
        NetworkChecker.SignInCallBack += OnSignIn;
    }

    void OnDisable()
    {
        NetworkChecker.SignInCallBack -= OnSignIn;
    }

    void OnSignIn()
    {
        Refresh();
    }
	
	public bool canReachGoogle = false;
    void Start()
    {
    }

    /// <summary>
    /// Restarts the probe by name. The string forms of StopCoroutine and StartCoroutine must match
    /// for the running probe to be stopped.
    /// </summary>
    public void CheckInternetConnection()
    {
        StopCoroutine("wwwCheckInternetConnection");
        StartCoroutine("wwwCheckInternetConnection");
    }

    /// <summary>
    /// Connectivity probe: a successful fetch of a public page sets canReachGoogle and any error
    /// clears it. The probe then schedules itself again one second later, so the flag keeps
    /// updating.
    /// </summary>
    IEnumerator wwwCheckInternetConnection()
    {
        WWW www = new WWW("http://www.google.com");
        yield return www;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            canReachGoogle = true;
        }
        else
        {
            canReachGoogle = false;
        }
        // Cancelling first keeps at most one pending CheckInternetConnection call, even if the
        // probe was started several times.
        CancelInvoke("CheckInternetConnection");
        Invoke("CheckInternetConnection", 1f);
    }

    public int GetUserStatus(string u)
    {
        // Converts the user ID to its chat form and delegates the status lookup to the chat layer.
        return ChatManager.Instance.GetUserStatus(ChatManager.ChatUserId(u));
    }

    public void SetUserStatus(string u, int s)
    {
    }

    /// <summary>
    /// Refresh is a full club-info fetch. Callers rely on it both to redraw the open club screen
    /// and to restart the change-check timer.
    /// </summary>
    public void Refresh()
    {
        GetClubInfo();
    }

	#region ClubCheckUpdate
    /// <summary>
    /// Entry point of the change-check loop, called by Invoke from the info fetch and from the
    /// check itself.
    /// </summary>
    public void ClubCheckUpdate()
    {
        StartCoroutine(wwwClubCheckUpdate());
        return;
    }
    public void Stop_ClubCheck()
    {
        CancelInvoke("ClubCheckUpdate");
    }
    IEnumerator wwwClubCheckUpdate()
    {
        // Cancelling any pending check first keeps a single timer alive even when this coroutine
        // starts while another check is scheduled.
        Stop_ClubCheck();
        bool success = false;
        // The request is sent only while the MyClub screen is active. Otherwise success stays
        // false and the check reschedules itself, so the loop idles without network traffic.
        if (MyClub.instance != null && MyClub.instance.gameObject.activeSelf)
        {
            if(!NetworkChecker.CheckInternetConnection())
            {
                GuiManager.DestroyLastProgress();
                GuiManager.ShowDriftClubIsNotAvailableInOffline();
                GuiManager.ClearGui();
            }
            WWWForm form = new WWWForm();
            form.AddField("userID", ConfigFile.UserId);
            form.AddField("accessToken", ConfigFile.UserToken);
            form.AddField("bundle", GameConfig.bundleIdentifier);
            // Sends "true" when the platform user is not signed in and "false" otherwise.
            // bool.ToString yields "True"/"False", hence the lowercasing; every NoAuth field in
            // this class follows the same pattern.
            form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());
            WWW www = new WWW(ConfigFile.InAppVerificationServer + "club_check_update.jsp", form);
            yield return www;

            if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
            {
                DriftClubUpdateReply reply = JsonMapper.ToObject<DriftClubUpdateReply>(www.text);
                if (string.IsNullOrEmpty(reply.error))
                {
                    // Both values arrive as strings. long.Parse throws on a non-numeric value,
                    // which ends the coroutine before it reschedules.
                    long temp_updateTime = long.Parse(reply.updateTime);
                    long temp_refreshInterval = long.Parse(reply.refreshInterval);

                    // Only a changed timestamp counts as news. With the initial value 0, the first
                    // reply carrying a nonzero time always triggers a fetch.
                    if (club_updateTime != temp_updateTime)
                    {
                        club_updateTime = temp_updateTime;
                        success = true;
                    }
                    club_refreshInterval = temp_refreshInterval;
                }
                else
                {
                    // A server-side error also leads to a full fetch instead of another quiet
                    // poll.
                    success = true;
                }
            }
        }

        // Exactly one path continues the cycle. Refresh leads to wwwGetClubInfo, which schedules
        // the next check itself, while the else branch schedules it directly.
        if (success)
        {
            Refresh();
        }
        else
        {
			Invoke("ClubCheckUpdate", club_refreshInterval / 1000);
        }
        yield break;
    }
	#endregion
	
	#region GetClubInfo
	public void GetClubInfo()
	{
		StartCoroutine(wwwGetClubInfo());
		return;
	}

    /// <summary>
    /// Fetches the owned and joined club and keeps the member images already held locally. It also
    /// detects a new event, redraws the first active club screen, and schedules the next change
    /// check whether or not the fetch worked.
    /// </summary>
    IEnumerator wwwGetClubInfo()
    {
        // The offline notice is shown only when the club UI is active.
        if (DriftClubUIHandler.instance != null && DriftClubUIHandler.instance.gameObject.activeSelf && !NetworkChecker.CheckInternetConnection())
        {
            GuiManager.DestroyLastProgress();
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            GuiManager.ClearGui();
        }
        
        // Cancels the pending check because this fetch always schedules a fresh one at its end,
        // which keeps a second timer from running.
        Stop_ClubCheck();

        // Waits one frame at a time until an access token exists, so a fetch started before
        // sign-in sends real credentials. It keeps waiting for as long as no token arrives.
        while (string.IsNullOrEmpty(ConfigFile.UserToken))
        {
            yield return null;
        }

        bool success = false;

        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        Debug.Log("get club info userID " + ConfigFile.UserId + " bundle " + GameConfig.bundleIdentifier + " NoAuth " + (!Social.localUser.authenticated).ToString().ToLower());

        // Also stored in the field so isCooking reports this request.
        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_info.jsp", form);
        yield return www;
        // Removes the topmost progress screen as soon as any response arrives. The join, leave,
        // lock, kick and event coroutines push progress screens and then call Refresh, leaving
        // their removal to this line.
        GuiManager.DestroyLastProgress();
        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get club info response " + www.text);
            InfoClubReply reply = JsonMapper.ToObject<InfoClubReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                // Keeps each member's image and country from the previous joinedClub, matched by
                // profileID, overwriting the reply's values for those members. Members new to the
                // reply keep its values, and the nested loops make n times m comparisons.
                if (joinedClub != null && reply.club_join != null)
                {
                    for (int i = 0; i < joinedClub.members.Count; i++)
                    {
                        for (int j = 0; j < reply.club_join.members.Count; j++)
                        {
                            if (joinedClub.members[i].profileID == reply.club_join.members[j].profileID)
                            {
                                reply.club_join.members[j].image = joinedClub.members[i].image;
                                reply.club_join.members[j].country = joinedClub.members[i].country;
                            }
                        }
                    }
                }

                // -1 stands for no previous event, so any event in the new reply counts as new.
                int prevEventID = -1;
                if (joinedClub != null && joinedClub.club_event != null)
                {
                    prevEventID = joinedClub.club_event.ID;
                }
                // Both fields are cleared before copying, so a club missing from the reply leaves
                // its field null instead of stale.
                ownedClub = null;
                joinedClub = null;
                if (reply.club_own != null)
                    ownedClub = reply.club_own.Copy();

                if (reply.club_join != null)
                    joinedClub = reply.club_join.Copy();
                // Example: previous event 4 and reply event 7 reset EventRewardShown to "false".
                // The same ID 4 leaves the flag alone, and so does a reply with no event.
                if (joinedClub != null && joinedClub.club_event != null && joinedClub.club_event.ID != prevEventID)
                    PlayerPrefsWrapper.SetString("EventRewardShown", "false");
                if (!string.IsNullOrEmpty(reply.message) && DriftClubUIHandler.instance != null)
                {
                    GuiManager.ShowGetClubInfoMessage(reply.message);
                }

                success = true;
            }
            else
            {
                Debug.LogError("get club info error " + reply.error);
            }
        }

        if(success)
        {
            // Only the first active screen in this order is refreshed: MyClub, then JoinClub, then
            // the club UI handler whenever it exists.
            if (MyClub.instance != null && MyClub.instance.gameObject.activeSelf)
            {
                MyClub.instance.Refresh();
            }
            else if (global::JoinClub.instance != null && global::JoinClub.instance.gameObject.activeSelf)
            {
                global::JoinClub.instance.Refresh();
            }
            else if (DriftClubUIHandler.instance != null)
            {
                DriftClubUIHandler.instance.Refresh();
            }
        }
        // Reschedules the change check even after a failed fetch, so polling resumes at the
        // current interval.
        Invoke("ClubCheckUpdate", club_refreshInterval / 1000);

        yield break;
    }
	#endregion
	
	#region CreateClub
	
    public void CreateClub(DriftClub driftClub)
    {
        StartCoroutine(wwwCreateClub(driftClub));
    }
    /// <summary>
    /// Creates a club from the given fields. On success the reply's club becomes both the owned and
    /// the joined club before the callback fires.
    /// </summary>
    IEnumerator wwwCreateClub(DriftClub driftClub)
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("name", driftClub.name);
        form.AddField("title", driftClub.title);
        form.AddField("description", driftClub.description);
        form.AddField("isPublic", driftClub.isPublic.ToString());
        // Falls back to the user ID when no player name is stored.
        form.AddField("memberName", PlayerPrefsWrapper.GetString("playerName", ConfigFile.UserId));
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_create.jsp", form);
        yield return www;
        string error = www.error;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            CreateClubReply reply = JsonMapper.ToObject<CreateClubReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                if (reply.club != null)
                {
                    ownedClub = reply.club.Copy();
                    joinedClub = reply.club.Copy();
                    boughtClub = false;
                }
            }
            else
            {
                // The callback receives the transport error, or the server's error text if the
                // request got through. A clean reply leaves it empty.
                error = reply.error;
            }
        }

        // The callback runs before Refresh, so listeners see ownedClub as set from the create
        // reply, not from the later fetch.
        if (OnCreateClub != null)
            OnCreateClub(error);

        // Refresh runs whatever the outcome.
        Refresh();
    }
	#endregion
	
	#region CreateEvent
	public void CreateEvent(DriftClubEvent driftClubEvent, Texture2D image)
	{
		StartCoroutine(wwwCreateEvent(driftClubEvent, image));
	}
	public void UpgradeEvent(DriftClubEvent driftClubEvent, Texture2D image)
	{
		StartCoroutine(wwwUpgradeEvent(driftClubEvent, image));
	}
    /// <summary>
    /// Pushes a progress screen and posts the event, with a PNG of the image when one is given. On
    /// success it writes the returned event into both ownedClub and joinedClub, so both must be
    /// non-null at that point.
    /// </summary>
    IEnumerator wwwCreateEvent(DriftClubEvent driftClubEvent, Texture2D image)
    {
        GameObject go = GuiManager.ShowCreatingEvent(gameObject);
        GuiManager.PushGui(go, "(DriftClub)");

        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("club", driftClubEvent.clubID);
        form.AddField("type", (int)driftClubEvent.type);
        form.AddField("title", driftClubEvent.title);
        form.AddField("description", driftClubEvent.description);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        if (image != null)
        {
            // EncodeToPNG needs a readable texture.
            form.AddBinaryData("image", image.EncodeToPNG());
        }
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "event_create.jsp", form);
        yield return www;
        string error = www.error;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            EventCreateReply reply = JsonMapper.ToObject<EventCreateReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                if (reply.club_event != null)
                {
                    ownedClub.club_event = reply.club_event.Copy();
                    joinedClub.club_event = reply.club_event.Copy();
                    boughtEventPremium = false;
                    boughtEventGold = false;
                    boughtEventPlatinum = false;
                }
            }
            else
            {
                error = reply.error;
            }
        }

        if (OnCreateEvent != null)
            OnCreateEvent(error);

        Refresh();
	}

    /// <summary>
    /// Same flow as event creation, but it also sends the existing event ID and posts to the
    /// upgrade endpoint. Results go through the same OnCreateEvent callback.
    /// </summary>
    IEnumerator wwwUpgradeEvent(DriftClubEvent driftClubEvent, Texture2D image)
    {
        GameObject go = GuiManager.ShowUpgradingEvent(gameObject);
        GuiManager.PushGui(go, "(DriftClub)");

        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("club", driftClubEvent.clubID);
        form.AddField("event", driftClubEvent.ID);
        form.AddField("type", (int)driftClubEvent.type);
        form.AddField("title", driftClubEvent.title);
        form.AddField("description", driftClubEvent.description);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        if (image != null)
        {
            form.AddBinaryData("image", image.EncodeToPNG());
        }
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "event_upgrade.jsp", form);
        yield return www;
        string error = www.error;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            EventUpgradeReply reply = JsonMapper.ToObject<EventUpgradeReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                if (reply.club_event != null)
                {
                    ownedClub.club_event = reply.club_event.Copy();
                    joinedClub.club_event = reply.club_event.Copy();
                    boughtEventPremium = false;
                    boughtEventGold = false;
                    boughtEventPlatinum = false;
                }
            }
            else
            {
                error = reply.error;
            }
        }

        if (OnCreateEvent != null)
            OnCreateEvent(error);

        Refresh();
    }
	#endregion

	#region JoinClub
	public void JoinClub(string clubToJoin, string password)
	{
		StartCoroutine(wwwJoinClub(clubToJoin, password));
		return;
	}
    /// <summary>
    /// Stops at once when offline. Otherwise it pushes a progress screen and posts the club ID, the
    /// password and a display name.
    /// </summary>
    IEnumerator wwwJoinClub(string clubToJoin, string password)
	{
        if(!NetworkChecker.CheckInternetConnection())
        {
            GuiManager.DestroyLastProgress();
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            GuiManager.ClearGui();
            yield break;
        }
		GameObject go = GuiManager.ShowJoiningClub(gameObject);
		GuiManager.PushGui(go, "(DriftClub)");
		// Uses the stored player name, defaulting to the current profile name from encrypted
		// prefs, which itself defaults to "Profile1". The platform user name is used only when
		// that still gives an empty string and the user is signed in.
		string playerName = PlayerPrefsWrapper.GetString("playerName", EncryptedPlayerPrefs.GetString("currentProfile", "Profile1"));
		if (string.IsNullOrEmpty(playerName) && Social.localUser.authenticated)
		{
			playerName = Social.localUser.userName;
		}

		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("club", clubToJoin);
		// A null password is sent as an empty string, so the field is always present.
		form.AddField("password", string.IsNullOrEmpty(password) ? string.Empty : password);
		form.AddField("name", playerName);
		form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());
        Debug.Log("try to join club : userID = (" + ConfigFile.UserId + ")\n club = (" + clubToJoin + ")\n name = (" + playerName + ")");

		WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_join.jsp", form);
		yield return www;

		// On a transport error the coroutine exits early, removing the joining progress screen
		// pushed above.
		if (www != null && !string.IsNullOrEmpty(www.error))
		{
			GuiManager.DestroyLastProgress();
			Debug.LogError(www.error);
			yield break;
		}

		if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
		{
			// Only the first line of the body is parsed as JSON; any later lines are ignored.
			JoinClubReply reply = JsonMapper.ToObject<JoinClubReply>(www.text.Split('\n')[0]);
			if (string.IsNullOrEmpty(reply.error))
			{
                Debug.Log(reply.message);
                if (DriftClubUIHandler.instance != null)
                {
                    DriftClubUIHandler.instance.DisableAll();
                }
                // The progress screen stays up here. The fetch started by Refresh removes it when
                // its response arrives.
                Refresh();
			}
			else
			{
				GuiManager.DestroyLastProgress();
                GameObject go2 = null;
                // An exact match on this server message picks the dedicated wrong-password dialog.
                // Any other error is shown with its text.
                if (reply.error == "Wrong password!")
                {
                    go2 = GuiManager.ShowWrongPasswordMessage();
                }
                else
                {
                    go2 = GuiManager.ShowJoinClubError(reply.error);
                }
				Debug.LogError("error while joining club " + reply.error);
			}
		}
      
        yield break;
	}
	
	#endregion
	
	#region LeaveClub
	public void LeaveClub()
	{
		StartCoroutine(wwwLeaveClub());
	}
	/// <summary>
	/// Requires joinedClub to be set, since its name and member info are read directly.
	/// </summary>
	IEnumerator wwwLeaveClub()
	{
        // The name is captured before the request so the chat channel is still known after
        // joinedClub is replaced.
        string clubName = instance.joinedClub.club_info.name;
		GameObject go = GuiManager.ShowLeavingClub(gameObject);
		GuiManager.PushGui(go, "(DriftClub)");

		bool success = false;
		WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

		WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_leave.jsp", form);
		yield return www;

		if (www != null && !string.IsNullOrEmpty(www.error))
		{
			GuiManager.DestroyLastProgress();
			success = false;
			yield break;
		}

		if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
		{
			LeaveClubReply reply = JsonMapper.ToObject<LeaveClubReply>(www.text.Split('\n')[0]);
			if (string.IsNullOrEmpty(reply.error))
			{
				success = true;
                // Runs before Refresh, while joinedClub still describes the club being left.
                ChatManager.Instance.LeaveChannel(clubName, instance.joinedClub.GetMemberInfo());
			}
			else
			{
				GuiManager.DestroyLastProgress();
				success = false;
			}
		}
		
		// On failure nothing is refreshed and the screens stay as they were.
		if(success)
		{
            if (DriftClubUIHandler.instance != null)
            {
                DriftClubUIHandler.instance.DisableAll();
            }
			Refresh();
		}
        yield break;
	}
	#endregion
	
	#region ToggleLockClub
	public void ToggleLockClub()
	{
		StartCoroutine(wwwToggleLockClub());
	}
	/// <summary>
	/// Toggles the joined club's visibility by sending the negation of its current isPublic. For
	/// example, a public club is sent "False".
	/// </summary>
	IEnumerator wwwToggleLockClub()
	{
		GameObject go = GuiManager.ShowChangingClubState(gameObject);
		GuiManager.PushGui(go, "(DriftClub)");

		WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("clubID", instance.joinedClub.club_info.ID);
		form.AddField("isPublic", (!instance.joinedClub.club_info.isPublic).ToString());
		form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

		WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_lock.jsp", form);
		yield return www;

		// A transport failure closes the progress screen and shows the error without refreshing.
		if (www != null && !string.IsNullOrEmpty(www.error))
		{
			GuiManager.DestroyLastProgress();
			GuiManager.ShowToggleLockClubError(www.error);
			yield break;
		}

		if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
		{
			DriftClubLockReply reply = JsonMapper.ToObject<DriftClubLockReply>(www.text.Split('\n')[0]);
			if (string.IsNullOrEmpty(reply.error))
			{
				
			}
			else
			{
				// Server errors are shown, and Refresh below still runs and removes the progress
				// screen.
				GuiManager.ShowToggleLockClubError(reply.error);
			}
		}
		
		Refresh();
	}
	#endregion
	
	#region SearchClub
    /// <summary>
    /// Starts one search request. The coroutine then keeps repeating the last text every
    /// search_refreshInterval.
    /// </summary>
    public void SearchClub(string searchText)
    {
        StartCoroutine(wwwSearchClub(searchText));
        return;
    }
    void _SearchClub()
    {
        SearchClub(lastSearchText);
    }
    /// <summary>
    /// Cancels the repeat and resets the last text and timestamp, so the next search starts from
    /// time zero.
    /// </summary>
    public void Stop_SearchClub()
    {
        CancelInvoke("_SearchClub");
        search_updateTime = 0;
        lastSearchText = string.Empty;
    }
    string lastSearchText = string.Empty;
    IEnumerator wwwSearchClub(string searchText)
    {
        // Cancels any pending repeat first, so only the timer scheduled at the end stays alive.
        Stop_SearchClub();
        bool success = false;
        // The request is sent only while the JoinClub screen is active. Otherwise the coroutine
        // just reschedules itself, so the poll keeps ticking until Stop_SearchClub cancels it.
        if (global::JoinClub.instance != null && global::JoinClub.instance.gameObject.activeSelf)
        {
            if (!NetworkChecker.CheckInternetConnection())
            {
                GuiManager.DestroyLastProgress();
                GuiManager.ShowDriftClubIsNotAvailableInOffline();
                GuiManager.ClearGui();
            }
            WWWForm form = new WWWForm();
            form.AddField("userID", ConfigFile.UserId);
            form.AddField("accessToken", ConfigFile.UserToken);
            form.AddField("txtSearch", searchText);
            form.AddField("bundle", GameConfig.bundleIdentifier);

            if (lastSearchText != searchText)
            {
                search_updateTime = 0;
                lastSearchText = searchText;
            }
            // Sends the held timestamp as text.
            form.AddField("time", search_updateTime.ToString());

            WWW www = new WWW(ConfigFile.InAppVerificationServer + "club_search_2.jsp", form);
            yield return www;

            if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
            {
                SearchClubReply reply = JsonMapper.ToObject<SearchClubReply>(www.text.Split('\n')[0]);
                if (string.IsNullOrEmpty(reply.error))
                {
                    long temp_updateTime = long.Parse(reply.lastUpdateTime);
                    long temp_refreshInterval = long.Parse(reply.refreshInterval);
                    // The list is replaced only when the server reports a positive time that
                    // differs from the one held. Otherwise the current list and refresh interval
                    // stay.
                    if (temp_updateTime > 0 && temp_updateTime != search_updateTime)
                    {
                        if (availableDriftClubs != null && reply.driftClubs != null)
                        {
                            // Copies image, country and download state from the previous list by
                            // club ID, so those values survive the replacement.
                            for (int i = 0; i < availableDriftClubs.Count; i++)
                            {
                                for (int j = 0; j < reply.driftClubs.Count; j++)
                                {
                                    if (availableDriftClubs[i].ID == reply.driftClubs[j].club.ID)
                                    {
                                        reply.driftClubs[j].club.image = availableDriftClubs[i].image;
                                        reply.driftClubs[j].club.country = availableDriftClubs[i].country;
                                        reply.driftClubs[j].club.infoDownloaded = availableDriftClubs[i].infoDownloaded;
                                        reply.driftClubs[j].club.infoDownloading = availableDriftClubs[i].infoDownloading;
                                    }
                                }
                            }
                        }
                        search_refreshInterval = temp_refreshInterval;
                        search_updateTime = temp_updateTime;
                        // A fresh list is built in which each club is a copy whose member count
                        // comes from its wrapper's count.
                        availableDriftClubs = new List<DriftClub>();
                        foreach (DriftClub2 ddc in reply.driftClubs)
                        {
                            DriftClub d = ddc.club.Copy();
                            d.memberCount = ddc.count;
                            availableDriftClubs.Add(d);
                        }
                        success = true;
                    }
                }
            }
        }

        if (success && global::JoinClub.instance != null)
        {
            global::JoinClub.instance.Refresh();
        }
        // Integer division again, so 10000 gives a 10 second wait.
        Invoke("_SearchClub", search_refreshInterval / 1000);
        yield break;
    }
	#endregion

    public long club_eventImageTime;

	#region GetEventResult
    public void GetEventResult()
    {
        StartCoroutine(wwwGetEventResult());
    }
    /// <summary>
    /// Loads event scores from the main server URL. eventResults is replaced only on a clean reply,
    /// and MyClub's leaderboard reloads unless the transport failed.
    /// </summary>
    IEnumerator wwwGetEventResult()
    {
        if (!NetworkChecker.CheckInternetConnection())
        {
            GuiManager.DestroyLastProgress();
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            GuiManager.ClearGui();
        }
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("bundle", GameConfig.bundleIdentifier);

        WWW www = this.www = new WWW(ConfigFile.SERVER_URL + "get_score_event.jsp", form);
        yield return www;

        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            yield break;
        }

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            GetScoreResult reply = JsonMapper.ToObject<GetScoreResult>(www.text.Split('\n')[0]);
            if (string.IsNullOrEmpty(reply.error))
            {
                // Builds a new list from the scores array.
                eventResults = new List<GetScorePlayer3>(reply.scores);
            }
        }

        if (MyClub.instance != null)
        {
            MyClub.instance.ReloadLeaderboard();
        }

        yield break;
    }
	#endregion

    #region KickMember
    public void ClubKick(string ownerId, string[] memberId)
    {
        StartCoroutine(wwwClubKick(ownerId, memberId));
    }
    /// <summary>
    /// Kicks members on the owner's behalf, using the owner ID passed in by the caller instead of
    /// ConfigFile.UserId.
    /// </summary>
    IEnumerator wwwClubKick(string ownerId, string[] memberId)
    {
        GameObject go = GuiManager.ShowKickingPlayer(gameObject);
        GuiManager.PushGui(go, "(DriftClub)");

        WWWForm form = new WWWForm();
        form.AddField("userID", ownerId);
        form.AddField("accessToken", ConfigFile.UserToken);
        // The member IDs go as one JSON array field; for example, IDs a and b become ["a","b"].
        form.AddField("memberIDs", JsonMapper.ToJson(memberId));
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_kick.jsp", form);
        yield return www;

        // A transport failure clears MyClub's stopRefresh flag and skips the refresh. When the
        // server replies, the flag is cleared and Refresh follows.
        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            GuiManager.DestroyLastProgress();
            if (MyClub.instance != null)
                MyClub.instance.stopRefresh = false;
            yield break;
        }

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            KickClubReply reply = JsonMapper.ToObject<KickClubReply>(www.text.Split('\n')[0]);
            if (!string.IsNullOrEmpty(reply.error))
            {
                GuiManager.ShowClubKickError(reply.error);
            }
            
            if (MyClub.instance != null)
            {
                MyClub.instance.stopRefresh = false;
            }
        }
        Refresh();
        yield break;
    }
    #endregion

    #region Report
    public void Report(string userID, ReportType type, string targetUserID, string clubID, string eventID, string chatContent = "", string description = "")
    {
        StartCoroutine(wwwReport(userID, type, targetUserID, clubID, eventID, chatContent, description));
    }
    /// <summary>
    /// Sends a report with the given type. Optional fields are added only when non-empty, so empty
    /// targetUserID, clubID, eventID, chat text or description are left out of the form.
    /// </summary>
    IEnumerator wwwReport(string userID, ReportType type, string targetUserID, string clubID, string eventID, string chatContent, string description)
    {
        if (!NetworkChecker.CheckInternetConnection())
        {
            GuiManager.DestroyLastProgress();
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            GuiManager.ClearGui();
            yield break;
        }
        GameObject go = GuiManager.ShowReportingPlayer(gameObject);
        GuiManager.PushGui(go, "(DriftClub)");

        WWWForm form = new WWWForm();
        form.AddField("userID", userID);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("type", (int)type);
        if (!string.IsNullOrEmpty(targetUserID))
            form.AddField("targetUserID", targetUserID);
        if (!string.IsNullOrEmpty(clubID))
            form.AddField("clubID", clubID);
        if (!string.IsNullOrEmpty(eventID))
            form.AddField("eventID", eventID);
        if (!string.IsNullOrEmpty(chatContent))
            form.AddField("chatContent", chatContent);
        if (!string.IsNullOrEmpty(description))
            form.AddField("description", description);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "user_report.jsp", form);
        yield return www;

        // The progress screen is removed as soon as any response arrives, before errors are
        // checked. Only a clean reply shows the server's message.
        GuiManager.DestroyLastProgress();
        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            yield break;
        }

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            UserReportReply reply = JsonMapper.ToObject<UserReportReply>(www.text.Split('\n')[0]);
            if (string.IsNullOrEmpty(reply.error))
            {
                GuiManager.ShowReportPlayerMessage(reply.message);
            }
        }

        yield break;
    }
    #endregion

    #region ChangeName
    public void ChangeName(string newName)
    {
        StartCoroutine(wwwChangeName(newName));
    }
    /// <summary>
    /// Posts the new member name. The reply is parsed, but nothing local changes here.
    /// </summary>
    IEnumerator wwwChangeName(string newName)
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("name", newName);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("NoAuth", (!Social.localUser.authenticated).ToString().ToLower());

        WWW www = this.www = new WWW(ConfigFile.InAppVerificationServer + "club_member_name.jsp", form);
        yield return www;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            ClubMemberNameReply reply = JsonMapper.ToObject<ClubMemberNameReply>(www.text.Split('\n')[0]);
            if (string.IsNullOrEmpty(reply.error))
            {
            }
        }

        yield break;
    }
    #endregion

	/// <summary>
	/// Callback shapes for OnCreateClub and OnCreateEvent. The string carries the failure text and
	/// is empty or null on success.
	/// </summary>
	public delegate void _OnCreateClub(string error);
    public delegate void _OnCreateEvent(string error);
}
