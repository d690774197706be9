/*
 * Shows downloaded leaderboards in a set of tabbed grids and marks which listed players sit in a
 * joinable room. startLoading first shows the reply cached in player prefs under a per-bundle key,
 * then the DoFill coroutine polls the score server every 10 seconds. When the reply text changes
 * it is cached, and DoFilling parses its first line into replay, sets the rank and XP labels for
 * the current LType and restarts loadAllScores to fill every tab. Room lists come from
 * NetworkLobby's web-room callback or the DoFetchingRooms coroutine. Each room refresh runs
 * checkChange, which subscribes leaderboard players as chat friends and refills the tabs so join
 * buttons follow their status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Random = UnityEngine.Random;

public class LeaderBoardView2 : MonoBehaviour
{
  
  /// <summary>
  /// Static, so it is shared by every instance: OnEnable sets it true and OnDisable sets it false,
  /// letting other code tell whether a leaderboard screen is open.
  /// </summary>
  public static bool Visible;

  /// <summary>
  /// loadScores cuts longer names to this length and writes the cut name back into the ScoreRecord,
  /// so it stays cut until the reply is parsed again.
  /// </summary>
  public int MaxNameLength=15;

  /// <summary>
  /// When true, OnEnable and OnDisable skip the Photon room-fetch coroutine; this only matters when
  /// web rooms are off.
  /// </summary>
  public bool ingame;

  public Dictionary<string,Texture2D> avatarImages = new Dictionary<string, Texture2D>();

  public GameObject leaderBoardItemIcon;

  public UIGridSelected grid;

  public UIDraggableCamera viewCamera;

  /// <summary>
  /// rankLabel shows the player's rank on the selected board, or "-" when the rank is zero or
  /// below; xpLabel shows the player's own matching count from GameData.Current.
  /// </summary>
  public UILabelDynamic rankLabel, xpLabel;

  public Transform rootForBounds;

  public Vector3 scale = Vector3.one;

  /// <summary>
  /// Source selector buttons; each ChangeTo method selects one of them, deselects the others and
  /// reloads for its bundle.
  /// </summary>
  public leaderBoardChange ddButton,ddgButton,ddPCButton;

  public Vector2 cellSize;

  private GuiManager gui;

	public enum LeaderboardType
	{
		Overall,
		Country,
		Daily,
		Weekly,
		Monthly,
		Easy,
		Medium,
		Hard,
		Competition,
		Likes,
		Goals
	}


  /// <summary>
  /// Update refreshes this about once a second with the competition time text.
  /// </summary>
  public UILabel competitionTimeLabel;

  /// <summary>
  /// One tab per board: lType picks the ScoreRecord array, and offset is the parent whose
  /// LeaderBoardItemIcon children show the rows. Arrow keys cycle through these by index.
  /// </summary>
  public leaderBoardDifficultyButton2[] difficultyButtons;

  /// <summary>
  /// DoFilling always copies this color into myColor, which tints the local player's rows; other
  /// rows use notPlayerItemColor.
  /// </summary>
  public Color playerEasyItemColor = Color.green;

  public Color playerMediumItemColor = Color.yellow;

  public Color playerHardItemColor = Color.red;

  public Color notPlayerItemColor=Color.white;

  public int rowsCount = 10;

  

  private CompetitionManager cm;

  /// <summary>
  /// Seconds accumulated in Update; once past 1 it resets to 0 and the competition label refreshes,
  /// so that label updates about once per second.
  /// </summary>
  private float elapsed = 0;

  /// <summary>
  /// Index into difficultyButtons of the tab last chosen with the arrow keys; it wraps at both
  /// ends.
  /// </summary>
  private int selected = 0;

  /// <summary>
  /// Local user id from ConfigFile, compared with each ScoreRecord.guid to find the player's own
  /// rows.
  /// </summary>
  private string guid;

  /// <summary>
  /// Last parsed server reply; null until the first parse, and while null loadAllScores and
  /// checkFriends return at once.
  /// </summary>
  private ScoreReplay replay;

  private ScoreRecord[] scores;

  private string country;

  private Color myColor;

  /// <summary>
  /// Sent to the score server as "bundle" and used to pick the prefs cache key; the ChangeTo
  /// methods set it.
  /// </summary>
  private string bundleToUse = GameConfig.bundleIdentifier;

  /// <summary>
  /// Raw reply text, of which only the first line is parsed. While it is empty, DoFilling shows a
  /// loading indicator instead of rows.
  /// </summary>
  private string downloadedScoresText=String.Empty;

  private WWW www;

  private string scrollAxisName = "Mouse ScrollWheel";

  /// <summary>
  /// Starts on Daily, so the setter's change check does nothing until another board is chosen.
  /// </summary>
  private LeaderboardType lType=LeaderboardType.Daily;

  /// <summary>
  /// -1 until a reply is read; the labels show any value of 0 or below as "-".
  /// </summary>
  private int rank = -1;

  // Friends
  private List<string> friends=new List<string>();

  /// <summary>
  /// Photon lobby rooms, refreshed by checkChange when web rooms are off and searched by room name
  /// in updateJoinWatchButton.
  /// </summary>
  public List<RoomInfo> rooms = new List<RoomInfo>();

  /// <summary>
  /// Used instead of rooms when NetworkLobby.UseWebRooms is set; its entries are matched by GameId.
  /// </summary>
  public List<WebRoomInfo> webRooms = new List<WebRoomInfo>();

  public ExitGames.Client.Photon.Chat.ChatClient chatClient;
  
  /// <summary>
  /// Setting a new value copies that board's rank from replay (when there is one) and rewrites
  /// xpLabel with the player's matching count; setting the current value does nothing. The rows are
  /// not refilled, because loadAllScores already fills every tab. Competition has no branch, so
  /// choosing it leaves rank and xpLabel unchanged.
  /// </summary>
  public LeaderboardType LType
  {
  	get
  	{
  		return lType; 
  	}
  	set
  	{
  		if(lType!=value)
  		{
  			lType = value;
  			if(LType == LeaderboardType.Country)
  			{
  				if(replay!=null)
					rank = replay.country_rank;
				xpLabel.TextKey = GameData.Current.MYXP.ToString()+" XP";
			}
			else
  			if(LType==LeaderboardType.Daily)
  			{
  				if(replay!=null)
					rank = replay.day_rank;
				xpLabel.TextKey = GameData.Current.day_xp.ToString()+"XP";
  			}
  			else
  			if(LType==LeaderboardType.Weekly)
  			{
  				if(replay!=null)
					rank = replay.week_rank;
  				xpLabel.TextKey = GameData.Current.week_xp.ToString()+"XP";
  			}
  			else
  			if(LType==LeaderboardType.Monthly)
  			{
  				if(replay!=null)
					rank = replay.month_rank;
  				xpLabel.TextKey = GameData.Current.month_xp.ToString()+"XP";
  			}
  			else
  			if(LType==LeaderboardType.Easy)
  			{
  				if(replay!=null)
					rank = replay.easy_rank;
				xpLabel.TextKey = GameData.Current.ConeEasyCount.ToString()+" cones";
				}
			else
  			if(LType==LeaderboardType.Medium)
  			{
  				if(replay!=null)
					rank = replay.medium_rank;
  				xpLabel.TextKey = GameData.Current.ConeMediumCount.ToString()+" cones";
  			}
  			else
  			if(LType==LeaderboardType.Hard)
  			{
  				if(replay!=null)
					rank = replay.hard_rank;
  				xpLabel.TextKey = GameData.Current.ConeHardCount.ToString()+" cones";
  			}
  			else 
  			if(LType==LeaderboardType.Overall)
  			{
  				if(replay!=null)
					rank = replay.rank;
  				xpLabel.TextKey = GameData.Current.MYXP.ToString()+"XP";
  			}
  			else 
  			if(LType==LeaderboardType.Likes)
  			{
  				if(replay!=null)
					rank = replay.like_rank;
  				xpLabel.TextKey = GameData.Current.MYXP.ToString()+"XP";
  			}
  			else if (LType == LeaderboardType.Goals)
  			{
  				if(replay!=null)
  					rank = replay.goal_rank;
  				xpLabel.TextKey = GameData.Current.GoalCount.ToString()+" goals";
  			}
  			// For example, rank 0 or -1 shows "-" and rank 7 shows "7".
  			if(rankLabel)
  			{
  				rankLabel.TextKey = rank<=0?"-":rank.ToString();
  				rankLabel.color = myColor;
  			}
  		}
  	}
  }

  /// <summary>
  /// Stops polling, blanks every tab, marks this source selected and reloads; startLoading shows
  /// this bundle's cached reply at once, if there is one, before the new request returns.
  /// </summary>
  public void ChangeToDD()
  {
  	StopCoroutine("DoFill");
  	clearAll();
  	if(ddButton!=null)ddButton.doSelect(true);
  	if(ddgButton!=null)ddgButton.doSelect(false);
  	if (ddPCButton)
  	{
  		ddPCButton.doSelect(false);
  	}
  	bundleToUse = "com.sollanor.uaedrifting";
  	startLoading();
  }

  /// <summary>
  /// Same sequence as ChangeToDD, for another bundle identifier.
  /// </summary>
  public void ChangeToDDG()
  {
  	StopCoroutine("DoFill");
    clearAll();
  	ddButton.doSelect(false);
    ddPCButton.doSelect(false);
  	ddgButton.doSelect(true);
  	bundleToUse = "com.norvotor.driftwars";
  	startLoading();
  }

  /// <summary>
  /// Same sequence as ChangeToDD, for the third source.
  /// </summary>
  public void ChangeToDDPC()
  {
    StopCoroutine("DoFill");
    clearAll();
    ddButton.doSelect(false);
    ddgButton.doSelect(false);
    ddPCButton.doSelect(true);
    bundleToUse = "DubaiDriftSteam";
    startLoading();
  }

  /// <summary>
  /// Picks the source tab that matches the build's own bundle identifier, which also starts the
  /// first load. For any other identifier nothing loads until a ChangeTo method is called.
  /// </summary>
  private void Start () 
  {
	if(GameConfig.bundleIdentifier == "com.norvotor.driftwars")
	{
		ChangeToDDG();
	}
	else if(GameConfig.bundleIdentifier == "com.sollanor.uaedrifting")
	{
		ChangeToDD();
	}
  else if(GameConfig.bundleIdentifier == "DubaiDriftSteam")
  {
    ChangeToDDPC();
  }
  }

  /// <summary>
  /// Each source has its own prefs key so switching never shows another source's cached scores; any
  /// unmatched bundle falls back to the default key.
  /// </summary>
  private string storeInPrefKey()
  {
	if(bundleToUse == "com.norvotor.driftwars")
	  return "DownloadedScoresTextDDG";
    if (bundleToUse == "DubaiDriftSteam")
      return "DownloadedScoresTextDDPC";
    return "DownloadedScoresText";
  }

  private void startLoading() 
  {
    downloadedScoresText = PlayerPrefsWrapper.GetString(storeInPrefKey(), String.Empty);
	
    // A reply cached in an earlier session is shown right away while the fresh request runs.
    if (!String.IsNullOrEmpty(downloadedScoresText))
    {
      ScoreReplay sr = LitJson.JsonMapper.ToObject<ScoreReplay>(downloadedScoresText.Split(new char[]{'\n'})[0]);
      DoFilling();
    }

    // Unity's StopCoroutine by name only stops coroutines started by name, so DoFill is always
    // started with its string name; stopping first keeps a single poll loop.
    StopCoroutine("DoFill");
	www = null;
    StartCoroutine("DoFill");
  }

  private void OnDestroy() 
  {
    StopCoroutine("DoFill");
  }

  /// <summary>
  /// Room tracking runs only while the screen is visible, either by registering checkChange with
  /// NetworkLobby's web-room fetch or through the Photon lobby coroutine, which is skipped in game.
  /// </summary>
  private void OnEnable()
  {
    Visible = true;

    if (NetworkLobby.UseWebRooms)
    {
      NetworkLobby.DoFetchingWebRooms(checkChange);
    }
    else
    {
      if (!ingame)
        StartCoroutine("DoFetchingRooms");
	    }
  }

  private void OnDisable()
  {
    Visible = false;

    // Undoes exactly what OnEnable started, so no room callbacks reach a hidden screen.
    if (NetworkLobby.UseWebRooms)
    { 
      NetworkLobby.StopFetchingWebRooms(checkChange);
    }
    else
    {
      if (!ingame)
        StopCoroutine("DoFetchingRooms");
    }

    // Friends added by checkFriends are unsubscribed when the screen closes, limiting status
    // updates to while it is visible; checkFriends adds them again once it shows.
    if (friends != null && friends.Count > 0)
    {
      ChatManager.Instance.chatClient.RemoveFriends(friends.ConvertAll(ChatManager.ChatUserId).ToArray());
      friends.Clear();
    }
  }

  /// <summary>
  /// Finds the tab whose offset is the selected object, switches LType to it and stops at the first
  /// match; an object that matches no tab is ignored.
  /// </summary>
  private void OnSelectItem(GameObject selected)
  {
  	foreach(var b in difficultyButtons)
  	{
		if(b.offset.gameObject == selected)
		{
			LType = b.lType;
			leaderBoardDifficultyButton2.DoSelect();
			break;
		}
	}
  }

  private void Update()
  {
    if(UnityEngine.Input.GetKeyDown(KeyCode.RightArrow))
    {
      // Clamp lets the index reach Length so it can wrap: with 4 tabs, index 3 becomes 4 and then
      // 0.
      selected = Mathf.Clamp(selected + 1, 0, difficultyButtons.Length);
      if (selected == difficultyButtons.Length)
        selected = 0;

      // OnClick goes through the button's own click handling, so the tab changes just as if it
      // were tapped.
      difficultyButtons[selected].gameObject.SendMessage("OnClick");
    }
    else if (UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow))
    {
      // The left arrow lets the index reach -1 and then wraps to the last tab: from 0 it goes to
      // Length - 1.
      selected = Mathf.Clamp(selected - 1, -1, difficultyButtons.Length - 1);
      if (selected == -1)
        selected = difficultyButtons.Length - 1;

      difficultyButtons[selected].gameObject.SendMessage("OnClick");
    }

    elapsed += Time.deltaTime;

    if (elapsed > 1.0f)
      elapsed = 0;
    else
      return;

    if (competitionTimeLabel != null)
      competitionTimeLabel.text = CompetitionManager.updateCompetitionTime();
  }

  /// <summary>
  /// With no reply yet, it pushes a loading indicator and returns. Otherwise it removes that
  /// indicator, parses the reply's first line into replay, copies the current board's scores and
  /// rank, updates the labels and restarts the fill of all tabs.
  /// </summary>
  private void DoFilling()
  {
    leaderBoardDifficultyButton2.DoSelect();
    if (String.IsNullOrEmpty(downloadedScoresText))
    {
      GameObject progress=GuiManager.ShowLoadingTopPlayers(gameObject);
      GuiManager.PushGui(progress,transform.root.name);
      return;
    }
    GuiManager.DestroyLastProgress();
    string first = downloadedScoresText.Split(new char[] { '\n' })[0];
    replay = LitJson.JsonMapper.ToObject<ScoreReplay>(first);

    guid = ConfigFile.UserId;

    if(replay!=null)
  	 country = replay.country_code;

  	myColor= playerEasyItemColor;

    // Same per-board mapping as the LType setter; it is repeated here because the setter only runs
    // when the type changes, and a new reply must still update the current board.
    if (LType == LeaderboardType.Country)
    {
      if(replay!=null)
        scores = replay.country_scores;

      if(replay!=null)
        rank = replay.country_rank;

		  xpLabel.TextKey = GameData.Current.MYXP.ToString()+" XP";
    }
    else if (LType == LeaderboardType.Daily)
    {
      if(replay!=null)
        scores = replay.day_scores;

      if(replay!=null)
        rank = replay.day_rank;

		  xpLabel.TextKey = GameData.Current.day_xp.ToString()+"XP";
    }
    else if (LType == LeaderboardType.Weekly)
    {
      if(replay!=null)
        scores = replay.week_scores;

      if(replay!=null)
        rank = replay.week_rank;

      xpLabel.TextKey = GameData.Current.week_xp.ToString()+"XP";      
    }
    else if (LType == LeaderboardType.Monthly)
    {
      if(replay!=null)
        scores = replay.month_scores;

      if(replay!=null)
        rank = replay.month_rank;

		  xpLabel.TextKey = GameData.Current.month_xp.ToString()+"XP";
    }
    else if (LType == LeaderboardType.Easy)
    {
      if(replay!=null)
        scores = replay.easy_scores;

      if(replay!=null)
        rank = replay.easy_rank;

		  xpLabel.TextKey = GameData.Current.ConeEasyCount.ToString()+" cones";
    }
    else if (LType == LeaderboardType.Medium)
    {
      if(replay!=null)
        scores = replay.medium_scores;

      if(replay!=null)
        rank = replay.medium_rank;

		  xpLabel.TextKey = GameData.Current.ConeMediumCount.ToString()+" cones";
    }
    else if (LType == LeaderboardType.Hard)
    {
      if(replay!=null)
        scores = replay.hard_scores;

      if(replay!=null)
        rank = replay.hard_rank;

		  xpLabel.TextKey = GameData.Current.ConeHardCount.ToString()+" cones";
    }
	else if (LType == LeaderboardType.Overall)
    {
      if(replay!=null)
        scores = replay.overall_scores;

      if(replay!=null)
        rank = replay.rank;

		  xpLabel.TextKey = GameData.Current.MYXP.ToString()+"XP";
    }
    else if (LType == LeaderboardType.Likes)
    {
      if(replay!=null)
        scores = replay.like_scores;

      if(replay!=null)
        rank = replay.like_rank;

		  xpLabel.TextKey = GameData.Current.MYXP.ToString()+"XP";
    }
    else if (LType == LeaderboardType.Goals)
    {
      if(replay!=null)
        scores = replay.goal_scores;

      if(replay!=null)
        rank = replay.goal_rank;

      xpLabel.TextKey = GameData.Current.GoalCount.ToString()+" goals";
    }
    if(rankLabel)
    {
      rankLabel.TextKey = rank<=0?"-":rank.ToString();
      rankLabel.color = myColor;
    }
		
		// Restarting rather than starting again keeps a single fill pass running when replies or
		// room refreshes come in quickly.
		StopCoroutine("loadAllScores");
		StartCoroutine("loadAllScores");
  }

  /// <summary>
  /// Fills one tab, then waits for the end of the frame before the next, which spreads the work
  /// across frames. Competition tabs are filled here even though the setter and DoFilling have no
  /// Competition branch.
  /// </summary>
  IEnumerator loadAllScores()
  {
    if(replay == null)
      yield break ;
  	foreach(var db in difficultyButtons)
  	{
  		if(db.lType==LeaderboardType.Overall)
  		{
  			loadScores(db.offset,replay.overall_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Country)
  		{
  			loadScores(db.offset,replay.country_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Daily)
  		{
  			loadScores(db.offset,replay.day_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Weekly)
  		{
  			loadScores(db.offset,replay.week_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Monthly)
  		{
  			loadScores(db.offset,replay.month_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Easy)
  		{
  			loadScores(db.offset,replay.easy_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Medium)
  		{
  			loadScores(db.offset,replay.medium_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Hard)
  		{
  			loadScores(db.offset,replay.hard_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Competition)
  		{
  			loadScores(db.offset,replay.competition_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Likes)
  		{
  			loadScores(db.offset,replay.like_scores);
  		}
  		else
  		if(db.lType==LeaderboardType.Goals)
  		{
  			loadScores(db.offset,replay.goal_scores);
  		}
	    yield return new WaitForEndOfFrame();
	}
  }

  /// <summary>
  /// Writes up to 10 records into the existing LeaderBoardItemIcon children of offset, in their
  /// child order. A null or empty array blanks the tab instead. Rows beyond the number of records
  /// keep whatever they showed before.
  /// </summary>
  void loadScores(GameObject offset,ScoreRecord[] scores)
  {
    if(scores==null || scores.Length==0)
    {
		clearAll(offset);
		return ;
    }
	
    List<LeaderBoardItemIcon> gui=new List<LeaderBoardItemIcon>(offset.GetComponentsInChildren<LeaderBoardItemIcon>());
    for (int i = 0; i < scores.Length; i++)
    {
      ScoreRecord current = scores[i];
      // Rows whose raw guid equals the local id are tinted with myColor.
      bool itsme = guid == current.guid;
      if(i>=10)break;
      // With MaxNameLength 15, a 20-character name keeps its first 15 characters.
      if(current.name!=null && current.name.Length>MaxNameLength)
      	current.name = current.name.Remove(MaxNameLength);

    GameObject prefab=gui[i].gameObject;

     // Change texts
    UILabel t=utiles.findChildByName<UILabel>(prefab,"scoreLabel",false);
    t.text = current.score.ToString();
    t.color = itsme ? myColor : notPlayerItemColor;

    t = utiles.findChildByName<UILabel>(prefab,"playerlabel",false);
    t.text =current.name;
    t.color = itsme ? myColor : notPlayerItemColor;

    t = utiles.findChildByName<UILabel>(prefab,"idLabel",false);
    // The rank column is the array position plus one, so the server's order defines the ranks:
    // index 0 shows "1".
    t.text =(i+1).ToString();
    t.color = itsme ? myColor : notPlayerItemColor;

    // change contry flag

    UITexture flag = utiles.findChildByName<UITexture>(prefab,"flag",false);
      // A record with no country code shows the default flag named in ConfigFile.
      if (!String.IsNullOrEmpty(current.country_code))
      {
        flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_" + current.country_code);
      }
      else
      {
        flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_"+ConfigFile.defaultFlag);
      }
    prefab.name = "player_" + i;

      LeaderBoardItemIcon tmGui = gui[i];
      tmGui.lview = this;
      // The profile id drops any "_#$_" suffix through getGuid, while the avatar is loaded by the
      // raw guid.
      tmGui.CurrentProfileId = current.getGuid();
      tmGui.LoadAvatarFor(current.guid);
    UIPanel p = prefab.GetComponent<UIPanel>();
    if (p)
    {
      DestroyObject(p);
    }
      updateJoinWatchButton(tmGui, current);
    }
  }

  /// <summary>
  /// Shows the row's join/watch button only when the player's chat status is Playing, the status
  /// message names a room in the current list, that room has a free slot and its gameIsPlaying
  /// property is true. Every other case hides the button. Status comes from ChatManager's
  /// playingOnline map, keyed by chat user id.
  /// </summary>
  private void updateJoinWatchButton(LeaderBoardItemIcon gui, ScoreRecord score)
  {
    MemberStatus mStatus;
    // TryGetValue leaves mStatus null for a player with no known status.
    ChatManager.Instance.playingOnline.TryGetValue(ChatManager.ChatUserId(score.getGuid()), out mStatus);
    if (mStatus == null) 
    {
      if (gui.joinWatchButton)
        gui.joinWatchButton.gameObject.SetActive(false);
      return;
    }
    if (mStatus.status == ExitGames.Client.Photon.Chat.ChatUserStatus.Playing)
    {
      string room = (string)mStatus.message;
      if (utiles.NotNullOrEmpty(room))
      {
        // Hidden first, so a room that is full, not playing or not listed leaves the button
        // hidden.
        if (gui.joinWatchButton)
          gui.joinWatchButton.gameObject.SetActive(false);
        int count = NetworkLobby.UseWebRooms ? webRooms.Count : rooms.Count;
        for (int i = 0; i < count; ++i)
        {
          string itemName = NetworkLobby.UseWebRooms ? webRooms[i].GameId : rooms[i].name;
          if (itemName == room)
          {
            int curPlayerCount = NetworkLobby.UseWebRooms ? webRooms[i].ActorNr : rooms[i].playerCount;
            int maxPlayers = NetworkLobby.UseWebRooms ? webRooms[i].CreateOptions.MaxPlayers : rooms[i].maxPlayers;
            if (curPlayerCount <  maxPlayers)
            {
              bool isPlaying = NetworkLobby.UseWebRooms ? (bool)webRooms[i].CreateOptions.CustomProperties["gameIsPlaying"] : (bool)rooms[i].customProperties["gameIsPlaying"];
              if (isPlaying && gui.joinWatchButton)
              {
                gui.joinWatchButton.gameObject.SetActive(true);
                if (NetworkLobby.UseWebRooms)
                  gui.joinWatchButton.SetRoom(webRooms[i]);
                else
                  gui.joinWatchButton.SetRoom(rooms[i]);
              }
            }
            // Stops at the first matching room; if no room matches, the button stays hidden.
            break;
          }
        }
      }
      else
      {
        if (gui.joinWatchButton)
          gui.joinWatchButton.gameObject.SetActive(false);
      }
    }
    else
    {
      if (gui.joinWatchButton)
        gui.joinWatchButton.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Blanks the rows of every tab.
  /// </summary>
  public void clearAll()
  {
    for (int i = 0; i < difficultyButtons.Length; i++)
      clearAll(difficultyButtons[i].offset);
  }

  /// <summary>
  /// Resets every row under off to dashes, the default flag and the default profile image. When a
  /// row's flag reference is not set yet, fillFlag is called first.
  /// </summary>
  public void clearAll( GameObject off)
  {
		List<LeaderBoardItemIcon> gui = new List<LeaderBoardItemIcon>(off.GetComponentsInChildren<LeaderBoardItemIcon>());

    	foreach (var item in gui)
    	{
      GameObject prefab=item.gameObject;

      // Change texts
      UILabel t=utiles.findChildByName<UILabel>(prefab,"scoreLabel",false);
      t.text = "-";
      t.color = notPlayerItemColor;

      t = utiles.findChildByName<UILabel>(prefab,"playerlabel",false);
      t.text ="-";
      t.color = notPlayerItemColor;

      t = utiles.findChildByName<UILabel>(prefab,"idLabel",false);
      t.text ="-";
      t.color = notPlayerItemColor;

       // change contry flag
       if(item.flag == null )
           item.fillFlag();
      item.flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_"+ConfigFile.defaultFlag);
      item.SetAvatar(Resources.Load<Texture2D>("theme1/HD/Profile"));
    }
  }

  /// <summary>
  /// Polls forever. Each pass posts the user ids, the bundle and version 3 to GetScore5, and only
  /// when the reply text differs from the last one does it store that text and refresh the view.
  /// Errors are logged and retried after the same 10-second wait.
  /// </summary>
  private IEnumerator DoFill()
  {
    while (true)
    {
      string guid = PlayerPrefsWrapper.GetString("GUI", String.Empty);
      string name = PlayerPrefsWrapper.GetString("playerName");
      string userid = PlayerPrefsWrapper.GetString("SocialID", String.Empty);
      int easyConesWeight = 10;
      int mediumConesWeight = 5;
      int hardConesWeight = 3;
      int multiConesWeight = 2;
      WWWForm form = new WWWForm();
      form.AddField("guid", guid);
      form.AddField ("userID", ConfigFile.UserId);
      form.AddField("bundle", bundleToUse);
      form.AddField("version", 3);
      
      www = new WWW(ConfigFile.SERVER_URL + "GetScore5", form);
      Debug.Log("Requesting server for "+ ConfigFile.SERVER_URL + "GetScore5");
      yield return www;

      if (www != null && www.isDone)
      {
      	if(!String.IsNullOrEmpty(www.error))
      	{
      		Debug.LogError(www.error);
      	}
      	else if (!String.IsNullOrEmpty(www.text))
        {
          // Comparing with the cached text skips reparsing and refilling when the scores have not
          // changed.
          if (!www.text.Equals(downloadedScoresText))
          {
            downloadedScoresText = www.text;
            PlayerPrefsWrapper.SetString(storeInPrefKey(), downloadedScoresText);
            DoFilling();
            yield return new WaitForEndOfFrame();
          }
        }
        // Disposed and cleared once done, so the next pass starts with a new request.
        www.Dispose();
        www = null;
      }

      yield return new WaitForSeconds(10);
    }
  }

  /// <summary>
  /// Destroys the whole root hierarchy, not only this object.
  /// </summary>
  private void Close()
  {
    Destroy(gameObject.transform.root.gameObject);
  }

  /// <summary>
  /// Waits for social login, connects to Photon when NetworkLobby requires it, then checks every
  /// 0.2 s until connected and in the lobby. After that it calls checkChange every 2 s.
  /// </summary>
  private IEnumerator DoFetchingRooms()
  {
    if (ingame)
      yield break;
    yield return StartCoroutine(waitLogin());
    if (NetworkLobby.RequireConnection())
      PhotonNetwork.ConnectUsingSettings(NetworkLobby.photonVersion);
    while (!PhotonNetwork.connected)
    {
      yield return new WaitForSeconds(0.2f);
    }
    while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
    {
      yield return new WaitForSeconds(0.2f);
    }

    while (true)
    {
        // While the lobby lists no rooms it checks once a second without refreshing anything.
        while (PhotonNetwork.GetRoomList().Length == 0)
        {
          yield return new WaitForSeconds(1.0f);
        }
        checkChange();
        yield return new WaitForSeconds(2.0f);
    }
  }


  /// <summary>
  /// Refreshes the sorted room list for whichever room source is active, subscribes any new
  /// leaderboard players to chat status and then refills all tabs so the join buttons reflect the
  /// new rooms.
  /// </summary>
  private void checkChange()
  {
    if (NetworkLobby.UseWebRooms)
    {
      NetworkLobby.getSortedRoomsList(ref webRooms, null);
    }
    else
    {
      NetworkLobby.getSortedRoomsList(ref rooms, null);
    }
    checkFriends();
    StopCoroutine("loadAllScores");
    StartCoroutine("loadAllScores");
  }

  /// <summary>
  /// Collects every player id from every board except multi that is not yet in friends, and adds
  /// them to the chat client in one call, recording them so later calls skip them. friends only
  /// grows after the loops, so an id listed on several boards in the same pass is added once per
  /// board.
  /// </summary>
  private void checkFriends()
  {
    if (replay == null)
      return;
    if (ChatManager.Instance != null && ChatManager.Instance.chatClient != null)
    {
      List<string> names = new List<string>();
      // Get friend
      for (int i = 0; i < replay.overall_scores.Length; i++)
      {
        string guid = replay.overall_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.country_scores.Length; i++)
      {
        string guid = replay.country_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.day_scores.Length; i++)
      {
        string guid = replay.day_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.like_scores.Length; i++)
      {
        string guid = replay.like_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.month_scores.Length; i++)
      {
        string guid = replay.month_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.goal_scores.Length; i++)
      {
        string guid = replay.goal_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.easy_scores.Length; i++)
      {
        string guid = replay.easy_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.medium_scores.Length; i++)
      {
        string guid = replay.medium_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      for (int i = 0; i < replay.hard_scores.Length; i++)
      {
        string guid = replay.hard_scores[i].getGuid();
        if (!friends.Contains(guid))
        {
          names.Add(guid);
        }
      }
      foreach (ScoreRecord[] list in new ScoreRecord[][] { replay.week_scores, replay.competition_scores })
      {
        for (int i = 0; i < list.Length; i++)
        {
          if (!friends.Contains(list[i].getGuid()))
            names.Add(list[i].getGuid());
        }
      }


      if (names.Count > 0)
      {
        // Ids go through ChatManager.ChatUserId, the same conversion OnDisable uses when it
        // removes them.
        ChatManager.Instance.chatClient.AddFriends(names.ConvertAll(ChatManager.ChatUserId).ToArray());
        friends.AddRange(names);
      }
    }
    else
    {
      Debug.LogError("chat is nut ready ");
    }
  }

  /// <summary>
  /// Checks social login every 4 seconds until the local user is authenticated.
  /// </summary>
  private IEnumerator waitLogin()
  {
    while (!UnityEngine.Social.localUser.authenticated)
    {
      yield return new WaitForSeconds(4);
    }
  }

  /// <summary>
  /// One leaderboard row, filled by LitJson from the reply's JSON keys.
  /// </summary>
  public class ScoreRecord
  {
    public string name;

    public int score;

    public string guid;

    public string country_code;

    private string _guid;

    /// <summary>
    /// Returns guid up to the "_#$_" separator and caches the result, so later changes to guid are
    /// not seen. For example, "abc_#$_xyz" gives "abc". Because empty parts are dropped, "_#$_abc"
    /// also gives "abc", and a guid without the separator comes back whole.
    /// </summary>
    public string getGuid()
    {
      if (_guid == null)
      {
        _guid = guid;
        if (_guid.Contains("_#$_"))
        {
          string[] parts = _guid.Split(new string[] { "_#$_" }, StringSplitOptions.RemoveEmptyEntries);
          _guid = parts[0];
        }
      }
      return _guid;
    }
  }

  /// <summary>
  /// Parsed server reply: the player's rank on each board, their country code and a row array per
  /// board, matched by LitJson to these field names.
  /// </summary>
  public class ScoreReplay
  {
    public bool succeed;

    public int rank;

    public int easy_rank;

    public int medium_rank;

    public int hard_rank;

    public int multi_rank;

    public int country_rank;

    public int day_rank;

    public int week_rank;

    public int month_rank;

    public int competition_rank;

    public int like_rank;

    public int goal_rank;

    public string country_code;

    public ScoreRecord[] easy_scores;

    public ScoreRecord[] medium_scores;

    public ScoreRecord[] hard_scores;

    public ScoreRecord[] multi_scores;

    public ScoreRecord[] overall_scores;

    public ScoreRecord[] country_scores;

    public ScoreRecord[] day_scores;

    public ScoreRecord[] week_scores;

    public ScoreRecord[] month_scores;

    public ScoreRecord[] competition_scores;

    public ScoreRecord[] like_scores;

    public ScoreRecord[] goal_scores;
  }

}
