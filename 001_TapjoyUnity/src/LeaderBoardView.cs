/*
 * Displays the top-score leaderboard for the selected difficulty. While enabled, the DoFill
 * coroutine polls the server every two seconds with the player's local cone counts. When the reply
 * or the difficulty changes, it stores the reply in PlayerPrefs and calls DoFilling. DoFilling
 * parses the reply, picks the list and rank for the difficulty, and creates, reuses or trims child
 * rows. Update then rewrites each row's labels from `scores` every frame and slides the rows
 * toward their grid slots. Changing Difficulty or HideRows re-renders from the cached text without
 * a network call.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardView : MonoBehaviour
{
    public Vector3 scale = Vector3.one;
    public GameObject leaderBoardItemIcon;        
    public UIGridSelected grid;
    public UIDraggableCamera viewCamera;
    public UILabel rankLabel;
    public Transform rootForBounds;
    public Color playerEasyItemColor = Color.green;
    public Color playerMediumItemColor = Color.yellow;
    public Color playerHardItemColor = Color.red;
    public Color notPlayerItemColor = Color.white;
    /// <summary>
    /// This is the backing field for HideRows; when true, DoFilling still updates the rank label
    /// but removes every row.
    /// </summary>
    public bool hideRows = false;
    /// <summary>
    /// This is the offset per row: row i targets -i*cellSize, so a cellSize of (0,40) sends row 3
    /// to (0,-120).
    /// </summary>
    public Vector2 cellSize;
    public int rowsCount = 10;    
    
    private GuiManager gui;
    /// <summary>
    /// Only "Easy" and "Medium" are matched by name; any other value selects the hard lists.
    /// </summary>
    private string difficulty = "Easy";    
    
    private ScoreRecord[] scores = null;
    
    /// <summary>
    /// The last raw server reply, persisted so Start can render the board before the first poll
    /// completes.
    /// </summary>
    private string downloadedScoresText = String.Empty;
    /// <summary>
    /// The difficulty the cached reply was last rendered for; DoFill compares it to re-render after
    /// a difficulty switch.
    /// </summary>
    private string downloadedDifficultyText = String.Empty;

    private WWW www = null;
    
    /// <summary>
    /// The setter re-renders only on a real change, so assigning the current value does nothing.
    /// </summary>
    public string Difficulty
    {
        get
        {
            return difficulty;
        }
        set
        {
            if (difficulty != value)
            {
                difficulty = value;
                DoFilling();
            }            
        }
    }

    public bool HideRows
    {
        get
        {
            return hideRows;
        }
        set
        {
            if (hideRows != value)
            {                
                hideRows = value;
                DoFilling();
            }            
        }
    }

    void Start()
    {
        // This runs the setter before the cached text is loaded, so any DoFilling it triggers
        // finds empty text and only shows the loading indicator.
        Difficulty = PlayerPrefsWrapper.GetString("gameDifficulty", difficulty);
		downloadedScoresText = PlayerPrefsWrapper.GetString("DownloadedScoresText", String.Empty);
		downloadedDifficultyText = PlayerPrefsWrapper.GetString("DownloadedDifficultyText", String.Empty);
        // Existing children are removed so that the first DoFilling instantiates every row afresh.
        utiles.ClearChildren(transform);
        if (!String.IsNullOrEmpty(downloadedScoresText))
        {            
            DoFilling();
        }        
    }
    
    void OnEnable()
    {
		// Starting the coroutine by name lets StopCoroutine("DoFill") in OnDisable stop it;
		// polling restarts on each enable.
		StartCoroutine("DoFill");
    }
    
    void OnDisable()
    {
		StopCoroutine("DoFill");
    }
    
    bool hostsAreChanged(NetworkLobby lobby)
    {
        return true;
    }

    void Update()
    {
        // Children beyond the length of `scores` keep their labels but are still moved; colors are
        // set only by DoFilling.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject o = transform.GetChild(i).gameObject;
            if (scores != null && scores.Length > i)
            {
                var scoreRecord = scores[i];
                // A 14-character name keeps its first 10 characters; the record itself is changed,
                // so the cut persists.
                if (scoreRecord.name.Length > 10)
                {
                    scoreRecord.name = scoreRecord.name.Remove(10);
                }
                var label = utiles.findChildByName<UILabel>(o, "scoreLabel", false);
                label.text = scoreRecord.score.ToString();
                
                label = utiles.findChildByName<UILabel>(o, "playerlabel", false);
                label.text = scoreRecord.name;
                label = utiles.findChildByName<UILabel>(o, "idLabel", false);
                label.text = (i + 1).ToString();
            }
            var pos = Vector3.zero;
            pos.x -= i * cellSize.x;
            pos.y -= i * cellSize.y;
            // MoveTowards with Time.deltaTime moves a row at most one local unit per second toward
            // its slot.
            o.transform.localPosition = Vector3.MoveTowards(o.transform.localPosition, pos, Time.deltaTime);
            var dragCameraRest = o.GetComponent<UIDragCamera>();
            if (dragCameraRest)
            {
                dragCameraRest.draggableCamera = viewCamera;
                dragCameraRest.draggableCamera.rootForBounds = rootForBounds;
            }
        }
    }
    
    private void DoFilling()
    {
        leaderBoardDifficultyButton.DoSelect();
		// Empty text means nothing has been downloaded or cached yet, so no rows are built.
		if (string.IsNullOrEmpty(downloadedScoresText))
		{
			if (!HideRows)
			{
				GuiManager.ShowLoadingTopPlayers(gameObject);	
			}			
			return;
		} else
		{
			GuiManager.DestroyLastProgress();				
		}
		// Records the difficulty now rendered so DoFill does not re-render the same combination.
		downloadedDifficultyText = difficulty;
        try
        {
            string myGuid = ConfigFile.UserId;
            // Only the first line of the reply is parsed; a parse or null-list error is caught
            // below and logged, leaving the existing rows as they are.
            ScoreReplay msg = JsonMapper.ToObject<ScoreReplay>(downloadedScoresText.Split(new char[] { '\n' })[0]);
            scores = msg.easy_scores;
            int rank = msg.easy_rank;
            Color ownerColor = playerEasyItemColor;
            // The easy list is the default; "Medium" selects the medium list, and anything else
            // selects the hard list, color and rank.
            if (difficulty != "Easy")
            {
                if (difficulty == "Medium")
                {
                    scores = msg.medium_scores;
                    ownerColor = playerMediumItemColor;
                    rank = msg.medium_rank;
                } else
                {
                    scores = msg.hard_scores;
                    ownerColor = playerHardItemColor;
                    rank = msg.hard_rank;
                }
            }
            if (rankLabel)
            {
                rankLabel.text = "Your Rank: " + rank + String.Empty;
                rankLabel.color = ownerColor;
            }
            if (hideRows)
            {
                utiles.ClearChildren(transform);
                return;
            }            
            for (int i = 0; i < scores.Length; i++)
            {
                ScoreRecord scoreRecord = scores[i];
                // The player's own row is found by matching guid and is drawn in the difficulty's
                // color.
                bool isPlayer = myGuid == scoreRecord.guid;

                if (scoreRecord.name.Length > 10)
                {
                    scoreRecord.name = scoreRecord.name.Remove(10);
                }
                var pos = Vector3.zero;                
                var localScale = leaderBoardItemIcon.transform.localScale;
                GameObject o = null;
                // Existing children are reused by index; new ones come from the prefab and are
                // reparented below.
                if (i >= transform.childCount)
                {
                    o = (GameObject)Instantiate(leaderBoardItemIcon, pos, Quaternion.identity);
                } else
                {
                    o = transform.GetChild(i).gameObject;
                }
                var label = utiles.findChildByName<UILabel>(o, "scoreLabel", false);
                label.text = scoreRecord.score.ToString();
                label.color = isPlayer ? ownerColor : notPlayerItemColor;
                label = utiles.findChildByName<UILabel>(o, "playerlabel", false);
                label.text = scoreRecord.name;
                label.color = isPlayer ? ownerColor : notPlayerItemColor;
                label = utiles.findChildByName<UILabel>(o, "idLabel", false);
                label.text = (i + 1).ToString();
                label.color = isPlayer ? ownerColor : notPlayerItemColor;                
                // The flag starts as the default country and is replaced only when the record has
                // a country code.
                var icon = utiles.findChildByName<UITextureDynamic>(o, "flag", false);
                icon.File = "flags/flag_" + ConfigFile.defaultFlag;
                if (!String.IsNullOrEmpty(scoreRecord.country_code))
                {
                    icon.File = "flags/flag_" + scoreRecord.country_code;
                }
				
                o.name = "player_" + i;
                o.transform.parent = transform;                               
                // Each row restarts at the local origin, and Update animates it to its slot.
                o.transform.localPosition = pos;
                o.transform.localScale = localScale;                
                var dragCamera = o.GetComponent<UIDragCamera>();
                if (dragCamera)
                {
                    dragCamera.draggableCamera = viewCamera;
                    dragCamera.draggableCamera.rootForBounds = rootForBounds;
                }
            }
            // DestroyImmediate removes the child at once, so childCount drops inside this loop; a
            // deferred Destroy would leave the count unchanged and the loop would not end.
            while (transform.childCount > scores.Length)
            {
                var child = transform.GetChild(transform.childCount - 1).gameObject;
                DestroyImmediate(child, true);
            }
        } catch (System.Exception err)
        {
            Debug.LogError(err.Message);
        }
    }
    
    private IEnumerator DoFill()
    {
        while (true)
        {            
            // The total score uses integer division: 25 easy, 7 medium, 2 hard and 5 multi cones
            // give 2+1+0+2 = 5.
            var easyConesWeight = 10;
            var mediumConesWeight = 5;
            var hardConesWeight = 3;
            var multiConesWeight = 2;
            var xpFromEasyCones = PlayerPrefsWrapper.GetInt("ConeEasyCount", 0);
			var xpFromMediumCones = PlayerPrefsWrapper.GetInt("ConeMediumCount", 0);
			var xpFromHardCones = PlayerPrefsWrapper.GetInt("ConeHardCount", 0);
			var xpFromMultiCones = PlayerPrefsWrapper.GetInt("ConeMultiCount", 0);
            var xp = xpFromEasyCones / easyConesWeight +              
                xpFromMediumCones / mediumConesWeight + xpFromHardCones / hardConesWeight
                + xpFromMultiCones / multiConesWeight;
            WWWForm form = new WWWForm();
            form.AddField("app", "Telvabex");
            form.AddField("score", xp);
            form.AddField("easy_score", xpFromEasyCones);
            form.AddField("medium_score", xpFromMediumCones);
            form.AddField("hard_score", xpFromHardCones);
            form.AddField("multi_score", xpFromMultiCones);
            form.AddField("limit", rowsCount);
            form.AddField("bundle", GameConfig.bundleIdentifier);
            form.AddField("version", 3);

            www = new WWW(ConfigFile.SERVER_URL + "GetScore5", form);
            yield return www;
            if (www != null && www.isDone)
            {
                if (String.IsNullOrEmpty(www.error))
                {
                    if (!String.IsNullOrEmpty(www.text))
                    {
                        // An identical reply for the already-rendered difficulty is skipped; a new
                        // reply or a difficulty switch re-renders and persists both values.
                        if (!www.text.Equals(downloadedScoresText) || downloadedDifficultyText != difficulty)
                        {
                            downloadedScoresText = www.text;
							PlayerPrefsWrapper.SetString("DownloadedScoresText", downloadedScoresText);
                            downloadedDifficultyText = difficulty;
							PlayerPrefsWrapper.SetString("DownloadedDifficultyText", downloadedDifficultyText);
                            DoFilling();
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                // The request is disposed after each completed poll; on error nothing is rendered
                // and the next attempt follows two seconds later.
                www.Dispose();
                www = null;
            }
            yield return new WaitForSeconds(2f);
        }
    }    
    
    /// <summary>
    /// Field names match the reply's JSON keys for LitJson mapping; DoFilling reads only the easy,
    /// medium and hard lists and ranks.
    /// </summary>
    public class ScoreReplay
    {
        public bool succeed;
        public int rank;
        public int easy_rank;
        public int medium_rank;
        public int hard_rank;
        public int multi_rank;
        public int overall_rank;
        public int country_rank;
        public int day_rank;
        public int week_rank;
        public int month_rank;
        public int competition_rank;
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
    }
    /// <summary>
    /// One leaderboard row; `guid` is compared with ConfigFile.UserId to highlight the player's own
    /// entry.
    /// </summary>
    public class ScoreRecord
    {
        public string name;
        public int score;
        public string guid;
        public string country_code;
    }
}
