using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's game data: stats and XP, each public number field kept in PlayerPrefs under its own
/// name; the play sessions with the actions recorded in them; and the upload of both to the game
/// server (upload_data.jsp), whose reply gives the player's rank.
/// </summary>
public class GameData : MonoBehaviour
{
	public delegate void GameDataEvent(object sender, object data);

	// XP given for each style event or game result.
	const int DonutXP = 10, FalconXP = 50, TigerXP = 50, HatsOffXP = 20, SnowManXP = 20, BulbXP = 5;
	const int GoalXP = 50, ConeXP = 10, PlaceXP = 20;
	const float WheelieXPPerSecond = 10f;

	static GameData current;

	/// <summary>The one GameData, created with its stats loaded on first use and kept through level loads.</summary>
	public static GameData Current
	{
		get
		{
			if (current == null)
			{
				GameObject go = new GameObject("GameData");
				DontDestroyOnLoad(go);
				current = go.AddComponent<GameData>();
				current.Load();
			}
			return current;
		}
	}

	/// <summary>Raised with the XP just added (an int).</summary>
	public event GameDataEvent OnAddXP;

	public bool Uploading;
	public RelayGUIInput rInput;
	// The player's overall rank, as the server last replied.
	public int rank;

	public int MYXP, day_xp, week_xp, month_xp;
	public int ConeEasyCount, ConeMediumCount, ConeHardCount, ConeMultiCount, GoalCount;
	public int AppStarts, SessionsCount, GamesPlayed, GamesWon, LikesGiven;
	public int DonutCount, FalconSitsCount, TigerHitsCount, HatsOffCount, SnowManBurstedCount, BulbBurstCount;
	public int NosUsedCount, SmokeUsedCount, EffectUsedCount, SupplyUsedCount, ItemsCollected;
	public float WheelieRearTime, WheelieFrontTime, WheelieSideTime, TimePlayed;

	SessionV0 session;
	// When the open session started, on the game's clock.
	float sessionStarted;
	readonly List<SessionV0> pending = new List<SessionV0>();

	//////////////////////////////////////////////////////////////////////////
	// stats
	//////////////////////////////////////////////////////////////////////////

	/// <summary>The value of the field named key (a stat), or null when there is none.</summary>
	public object GetFieldValue(string key)
	{
		FieldInfo field = GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
		{
			Debug.LogError("GameData has no stat " + key);
			return null;
		}
		return field.GetValue(this);
	}

	// The stats: every public int or float field.
	IEnumerable<FieldInfo> StatFields()
	{
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			if (field.FieldType == typeof(int) || field.FieldType == typeof(float))
				yield return field;
	}

	void Load()
	{
		foreach (FieldInfo field in StatFields())
		{
			if (field.FieldType == typeof(int))
				field.SetValue(this, PlayerPrefsWrapper.GetInt(field.Name));
			else
				field.SetValue(this, PlayerPrefsWrapper.GetFloat(field.Name));
		}
		ResetPeriods();
	}

	void Save()
	{
		foreach (FieldInfo field in StatFields())
		{
			if (field.FieldType == typeof(int))
				PlayerPrefsWrapper.SetInt(field.Name, (int)field.GetValue(this));
			else
				PlayerPrefsWrapper.SetFloat(field.Name, (float)field.GetValue(this));
		}
		PlayerPrefsWrapper.Save();
	}

	// The day, week and month XP start again from zero when their period has changed since they were kept.
	void ResetPeriods()
	{
		DateTime now = DateTime.UtcNow;
		string day = now.ToString("yyyyMMdd");
		string week = now.Year + "W" + System.Globalization.ISOWeek.GetWeekOfYear(now);
		string month = now.ToString("yyyyMM");
		if (PlayerPrefsWrapper.GetString("xp_day") != day)
			day_xp = 0;
		if (PlayerPrefsWrapper.GetString("xp_week") != week)
			week_xp = 0;
		if (PlayerPrefsWrapper.GetString("xp_month") != month)
			month_xp = 0;
		PlayerPrefsWrapper.SetString("xp_day", day);
		PlayerPrefsWrapper.SetString("xp_week", week);
		PlayerPrefsWrapper.SetString("xp_month", month);
	}

	void AddXP(int xp)
	{
		if (xp <= 0)
			return;
		ResetPeriods();
		MYXP += xp;
		day_xp += xp;
		week_xp += xp;
		month_xp += xp;
		Save();
		if (OnAddXP != null)
			OnAddXP(this, xp);
	}

	// Counts one stat, adds the event's XP and records the action in the open session.
	static void Count(ref int stat, int xp, ActionV0 action)
	{
		stat++;
		Current.Record(action);
		Current.Save();
		Current.AddXP(xp);
	}

	void Record(ActionV0 action)
	{
		if (action == null)
			return;
		action.Time = DateTime.UtcNow.ToOADate();
		// Outside a session the stat still counts, but there is no session to hold the record.
		if (session != null)
			session.actions.Add(action);
	}

	//////////////////////////////////////////////////////////////////////////
	// sessions
	//////////////////////////////////////////////////////////////////////////

	public static void ApplicationStarted()
	{
		Current.AppStarts++;
		Current.Save();
	}

	/// <summary>Opens a session; one still open is finished first.</summary>
	public static void SessionStarted(SessionV0.GameMode mode, SessionV0.GameDifficulty difficulty)
	{
		GameData data = Current;
		if (data.session != null)
			SessionFinished();
		data.session = new SessionV0();
		data.session.Time = DateTime.UtcNow.ToOADate();
		data.sessionStarted = Time.realtimeSinceStartup;
		data.session.mode = mode;
		data.session.difficulty = difficulty;
		data.SessionsCount++;
		data.Save();
	}

	public static void JoinArea(string area)
	{
		if (Current.session != null)
			Current.session.area = area ?? string.Empty;
	}

	/// <summary>Closes the open session; it waits in the upload queue.</summary>
	public static void SessionFinished()
	{
		GameData data = Current;
		if (data.session == null)
			return;
		data.session.finishTime = DateTime.UtcNow.ToOADate();
		data.TimePlayed += Time.realtimeSinceStartup - data.sessionStarted;
		data.pending.Add(data.session);
		data.session = null;
		data.Save();
	}

	/// <summary>The player left: the open session, or else the one just finished, is marked as left and closed.</summary>
	public static void SessionClosedByUser()
	{
		GameData data = Current;
		SessionV0 left = data.session != null ? data.session : (data.pending.Count > 0 ? data.pending[data.pending.Count - 1] : null);
		if (left != null)
			left.closedByUser = true;
		SessionFinished();
	}

	/// <summary>A game ended at place rank among playerCount players after totalTime seconds; every player beaten gives XP.</summary>
	public static void EndGame(int gameType, int rank, int playerCount, float totalTime)
	{
		GameData data = Current;
		GameEndV0 end = new GameEndV0();
		end.gameType = (byte)gameType;
		end.rank = (short)rank;
		end.playerCount = (short)playerCount;
		end.totalTime = totalTime;
		data.Record(end);
		data.GamesPlayed++;
		if (rank == 1 && playerCount > 1)
			data.GamesWon++;
		data.Save();
		data.AddXP(Mathf.Max(0, playerCount - rank) * PlaceXP);
	}

	//////////////////////////////////////////////////////////////////////////
	// actions
	//////////////////////////////////////////////////////////////////////////

	public static void Donut() { Count(ref Current.DonutCount, DonutXP, null); }
	public static void FalconSitsOnCarHood() { Count(ref Current.FalconSitsCount, FalconXP, null); }
	public static void TigerHits() { Count(ref Current.TigerHitsCount, TigerXP, new TigerHitsV1()); }
	public static void HatsOff() { Count(ref Current.HatsOffCount, HatsOffXP, new HatsOffV1()); }
	public static void SnowManBursted() { Count(ref Current.SnowManBurstedCount, SnowManXP, new SnowManBurstedV2()); }
	public static void BulbBurst() { Count(ref Current.BulbBurstCount, BulbXP, null); }
	public static void NosUsed() { Count(ref Current.NosUsedCount, 0, new NosUsedV0()); }
	public static void SmokeUsed() { Count(ref Current.SmokeUsedCount, 0, new SmokeUsedV0()); }
	public static void EffectUsed() { Count(ref Current.EffectUsedCount, 0, new EffectUsedV0()); }
	public static void SupplyUsed() { Count(ref Current.SupplyUsedCount, 0, new SupplyUsedV0()); }
	public static void LikeUsed(string id, string bundle) { Count(ref Current.LikesGiven, 0, new LikeUsedV0 { id = id ?? string.Empty, bundle = bundle ?? string.Empty }); }

	/// <summary>A goal for the player's team.</summary>
	public static void GoalScored() { Count(ref Current.GoalCount, GoalXP, null); }

	/// <summary>A cone collected, counted for the open session's difficulty (online cones count apart).</summary>
	public static void ConeCollected()
	{
		GameData data = Current;
		SessionV0 s = data.session;
		if (s != null && s.mode == SessionV0.GameMode.Multiplayer)
			Count(ref data.ConeMultiCount, ConeXP, null);
		else if (s != null && s.difficulty == SessionV0.GameDifficulty.Hard)
			Count(ref data.ConeHardCount, ConeXP, null);
		else if (s != null && s.difficulty == SessionV0.GameDifficulty.Medium)
			Count(ref data.ConeMediumCount, ConeXP, null);
		else
			Count(ref data.ConeEasyCount, ConeXP, null);
	}

	public static void Wheelie_Rear(float seconds) { Current.Wheelie(ref Current.WheelieRearTime, seconds); }
	public static void Wheelie_Front(float seconds) { Current.Wheelie(ref Current.WheelieFrontTime, seconds); }
	public static void Wheelie_Side(float seconds) { Current.Wheelie(ref Current.WheelieSideTime, seconds); }

	void Wheelie(ref float total, float seconds)
	{
		total += seconds;
		Save();
		AddXP(Mathf.FloorToInt(seconds * WheelieXPPerSecond));
	}

	public static void ItemSpawnedAt(Vector3 position, int item)
	{
		ItemV0 spawned = new ItemV0();
		spawned.position = position;
		spawned.item = item;
		Current.Record(spawned);
	}

	public static void ItemCollectedAt(Vector3 position, int item)
	{
		ItemV0 collected = new ItemV0();
		collected.collected = true;
		collected.position = position;
		collected.item = item;
		Count(ref Current.ItemsCollected, 0, collected);
	}

	//////////////////////////////////////////////////////////////////////////
	// upload
	//////////////////////////////////////////////////////////////////////////

	/// <summary>Sends the stats and the finished sessions; those the server takes leave the queue.</summary>
	public static void Upload(Action onUploaded = null, Action onFailed = null)
	{
		Current.StartCoroutine(Current.DoUpload(true, onUploaded, onFailed));
	}

	/// <summary>Sends the stats and the player's name alone, without any session.</summary>
	public static void UploadEmptyData()
	{
		Current.StartCoroutine(Current.DoUpload(false, null, null));
	}

	IEnumerator DoUpload(bool withSessions, Action onUploaded, Action onFailed)
	{
		// One upload at a time: a later one waits, so a session is never sent twice.
		while (Uploading)
			yield return null;
		Uploading = true;

		List<SessionV0> sent = withSessions ? new List<SessionV0>(pending) : new List<SessionV0>();
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("name", PlayerPrefsWrapper.GetString("playerName"));
		foreach (FieldInfo field in StatFields())
			form.AddField(field.Name, Convert.ToString(field.GetValue(this), System.Globalization.CultureInfo.InvariantCulture));
		form.AddField("sessions", sent.Count);
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryWriter writer = new BinaryWriter(stream);
			foreach (SessionV0 s in sent)
				s.Write(writer);
			writer.Flush();
			form.AddBinaryData("data", stream.ToArray(), "data.bin");
		}

		WWW www = new WWW(ConfigFile.SERVER_URL + "upload_data.jsp", form);
		yield return www;

		bool ok = string.IsNullOrEmpty(www.error);
		if (ok)
		{
			try
			{
				JsonData reply = JsonMapper.ToObject(www.text);
				if (reply.ContainsKey("error") && !string.IsNullOrEmpty(reply["error"].ToString()))
				{
					Debug.LogError("Upload refused: " + reply["error"]);
					ok = false;
				}
				else if (reply.ContainsKey("rank"))
				{
					rank = (int)reply["rank"];
					Save();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Upload reply unreadable: " + e.Message);
				ok = false;
			}
		}
		else
		{
			Debug.LogError("Upload failed: " + www.error);
		}

		if (ok)
			pending.RemoveAll(s => sent.Contains(s));
		Uploading = false;
		if (ok && onUploaded != null)
			onUploaded();
		if (!ok && onFailed != null)
			onFailed();
	}
}
