// Game server stand-in: the drift clubs (created, searched, joined with their PIN when private,
// locked, left, members kicked and renamed), their events and event scores, and the user reports,
// with the pages that read and change them. A club's points are its members' XP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static partial class GameServer
{
	class Club
	{
		public int id;
		public string name, title, description, password, ownerId;
		public bool isPublic;
		public long updateTime;
		public readonly List<ClubMember> members = new List<ClubMember>();
		public ClubEvent clubEvent;

		public int Points { get { return members.Sum(m => XPOf(m.id)); } }
		public ClubMember Member(string id) { return members.FirstOrDefault(m => m.id == id); }
	}

	class ClubMember
	{
		public string id, name;
	}

	class ClubEvent
	{
		public int id, type;
		public string title, description;
		public readonly Dictionary<string, int> scores = new Dictionary<string, int>();
	}

	static readonly List<Club> clubs = new List<Club>();
	// Per player: the stamp of a change to its club seen from outside it (a kick), and a message for
	// its next club_info.jsp.
	static readonly Dictionary<string, long> clubStamps = new Dictionary<string, long>();
	static readonly Dictionary<string, string> clubMessages = new Dictionary<string, string>();
	static int nextClubId = 1, nextClubEventId = 1;
	static long lastClubStamp;
	static readonly Random pins = new Random();

	/// <summary>Milliseconds the game waits between club polls (club_check_update.jsp, club_search_2.jsp).</summary>
	public static int ClubRefreshInterval = 10000;

	/// <summary>The reports user_report.jsp has taken, each with the fields posted (the token aside).</summary>
	public static readonly List<Dictionary<string, string>> UserReports = new List<Dictionary<string, string>>();

	static void AddClubPages()
	{
		Pages["inapp/club_info.jsp"] = ClubInfo;
		Pages["inapp/club_check_update.jsp"] = ClubCheckUpdate;
		Pages["inapp/club_create.jsp"] = ClubCreate;
		Pages["inapp/club_join.jsp"] = ClubJoin;
		Pages["inapp/club_leave.jsp"] = ClubLeave;
		Pages["inapp/club_lock.jsp"] = ClubLock;
		Pages["inapp/club_search_2.jsp"] = ClubSearch;
		Pages["inapp/club_kick.jsp"] = ClubKick;
		Pages["inapp/club_member_name.jsp"] = ClubMemberName;
		Pages["inapp/user_report.jsp"] = UserReport;
		Pages["inapp/event_create.jsp"] = EventCreate;
		Pages["inapp/event_upgrade.jsp"] = EventUpgrade;
		Pages["get_score_event.jsp"] = EventScores;
	}

	static void ResetClubs()
	{
		clubs.Clear();
		clubStamps.Clear();
		clubMessages.Clear();
		UserReports.Clear();
		nextClubId = nextClubEventId = 1;
		lastClubStamp = 0;
		ClubRefreshInterval = 10000;
	}

	/// <summary>
	/// Adds score to what the player made in the current event of its club (the event's races);
	/// false when the player's club has no event.
	/// </summary>
	public static bool AddEventScore(string userId, int score)
	{
		lock (sync)
		{
			Club club = JoinedClub(userId);
			if (club == null || club.clubEvent == null)
				return false;
			int made;
			club.clubEvent.scores.TryGetValue(userId, out made);
			club.clubEvent.scores[userId] = made + score;
			Touch(club);
			return true;
		}
	}

	static int XPOf(string id)
	{
		Player p = Find(id);
		return p == null ? 0 : p.XP;
	}

	// Each change gets a later stamp than the one before.
	static long ClubStamp()
	{
		lastClubStamp = Math.Max(Now(), lastClubStamp + 1);
		return lastClubStamp;
	}

	static void Touch(Club club)
	{
		club.updateTime = ClubStamp();
	}

	static Club JoinedClub(string id)
	{
		return clubs.FirstOrDefault(c => c.Member(id) != null);
	}

	static Club OwnedClub(string id)
	{
		return clubs.FirstOrDefault(c => c.ownerId == id);
	}

	static Club ClubById(string id)
	{
		return clubs.FirstOrDefault(c => c.id.ToString() == id);
	}

	// The password only goes to the club's owner.
	static object ClubJson(Club c, bool withPassword)
	{
		return new
		{
			ID = c.id, name = c.name, title = c.title, description = c.description, isPublic = c.isPublic,
			password = withPassword ? c.password : null, ownerId = c.ownerId, point = c.Points, memberCount = c.members.Count,
		};
	}

	static object EventJson(Club c)
	{
		ClubEvent e = c.clubEvent;
		return e == null ? null : new { ID = e.id, clubID = c.id, type = e.type, title = e.title, description = e.description };
	}

	static object ClubInfoJson(Club c, string playerId)
	{
		if (c == null)
			return null;
		return new
		{
			club_info = ClubJson(c, c.ownerId == playerId),
			members = c.members.Select(m => new { profileID = m.id, name = m.name, xp = XPOf(m.id) }).ToArray(),
			club_event = EventJson(c),
		};
	}

	// A player is a member of one club at most: joining one leaves the other.
	static void AddMember(Club club, string id, string name)
	{
		Club old = JoinedClub(id);
		if (old != null)
		{
			old.members.RemoveAll(m => m.id == id);
			Touch(old);
		}
		club.members.Add(new ClubMember { id = id, name = name });
		Touch(club);
	}

	static object ClubInfo(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		string message;
		if (clubMessages.TryGetValue(p.id, out message))
			clubMessages.Remove(p.id);
		return Json(new
		{
			error = string.Empty,
			message = message ?? string.Empty,
			club_own = ClubInfoJson(OwnedClub(p.id), p.id),
			club_join = ClubInfoJson(JoinedClub(p.id), p.id),
		});
	}

	// The stamp of the last change the player can see in its clubs.
	static object ClubCheckUpdate(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		long stamp;
		clubStamps.TryGetValue(p.id, out stamp);
		foreach (Club c in new[] { OwnedClub(p.id), JoinedClub(p.id) })
			if (c != null)
				stamp = Math.Max(stamp, c.updateTime);
		return Json(new { error = string.Empty, updateTime = stamp.ToString(), refreshInterval = ClubRefreshInterval.ToString() });
	}

	static object ClubCreate(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		string name = request["name"].Trim();
		if (name.Length == 0)
			return Json(new { error = "Name is missing" });
		if (OwnedClub(p.id) != null)
			return Json(new { error = "You already own a club." });
		if (clubs.Any(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)))
			return Json(new { error = "A club named " + name + " already exists." });
		bool isPublic = !string.Equals(request["isPublic"], "false", StringComparison.OrdinalIgnoreCase);
		Club club = new Club
		{
			id = nextClubId++, name = name, title = request["title"], description = request["description"],
			isPublic = isPublic, ownerId = p.id, password = isPublic ? null : NewPin(),
		};
		clubs.Add(club);
		AddMember(club, p.id, request["memberName"].Length > 0 ? request["memberName"] : p.name);
		return Json(new { error = string.Empty, club = ClubInfoJson(club, p.id) });
	}

	static string NewPin()
	{
		return pins.Next(1000, 10000).ToString();
	}

	// The club is named; a private one asks for its PIN.
	static object ClubJoin(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = clubs.FirstOrDefault(c => c.name == request["club"]);
		if (club == null)
			return Json(new { error = "There is no club named " + request["club"] + "." });
		if (club.Member(p.id) != null)
			return Json(new { error = "You are already a member of " + club.name + "." });
		if (!club.isPublic && request["password"] != club.password)
			return Json(new { error = "Wrong password!" });
		if (club.members.Count >= 1000)
			return Json(new { error = club.name + " is full." });
		AddMember(club, p.id, request["name"].Length > 0 ? request["name"] : p.name);
		return Json(new { error = string.Empty, message = "You joined " + club.name + "." });
	}

	static object ClubLeave(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = JoinedClub(p.id);
		if (club == null)
			return Json(new { error = "You are not in a club." });
		club.members.RemoveAll(m => m.id == p.id);
		Touch(club);
		return Json(new { error = string.Empty });
	}

	// The owner sets the club public or private; a club made private gets a PIN if it has none.
	static object ClubLock(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = ClubById(request["clubID"]);
		if (club == null)
			return Json(new { error = "There is no such club." });
		if (club.ownerId != p.id)
			return Json(new { error = "Only the owner of " + club.name + " can lock it." });
		club.isPublic = !string.Equals(request["isPublic"], "false", StringComparison.OrdinalIgnoreCase);
		if (!club.isPublic && string.IsNullOrEmpty(club.password))
			club.password = NewPin();
		Touch(club);
		return Json(new { error = string.Empty });
	}

	// The clubs whose name or title holds the text (all for an empty text), with their member count.
	static object ClubSearch(Request request)
	{
		if (SignedIn(request, "accessToken") == null)
			return Json(new { error = "not signed in" });
		string text = request["txtSearch"].Trim();
		List<Club> found = clubs.Where(c => text.Length == 0 || c.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
			|| (c.title ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
		return Json(new
		{
			error = string.Empty,
			lastUpdateTime = lastClubStamp.ToString(),
			refreshInterval = ClubRefreshInterval.ToString(),
			driftClubs = found.Select(c => new { club = ClubJson(c, false), count = c.members.Count }).ToArray(),
		});
	}

	// The owner (userID) removes members (memberIDs, a JSON array); each is told at its next visit.
	static object ClubKick(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = OwnedClub(p.id);
		if (club == null)
			return Json(new { error = "Only a club's owner can kick its members." });
		string[] ids;
		try { ids = JsonSerializer.Deserialize<string[]>(request["memberIDs"]) ?? new string[0]; }
		catch (JsonException) { ids = new string[0]; }
		List<ClubMember> kicked = club.members.Where(m => m.id != p.id && ids.Contains(m.id)).ToList();
		if (kicked.Count == 0)
			return Json(new { error = "None of them is a member of " + club.name + "." });
		foreach (ClubMember m in kicked)
		{
			club.members.Remove(m);
			clubStamps[m.id] = ClubStamp();
			clubMessages[m.id] = "You were removed from the club " + club.name + ".";
		}
		Touch(club);
		return Json(new { error = string.Empty });
	}

	// The player's new name in its club's member list.
	static object ClubMemberName(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		string name = request["name"].Trim();
		if (name.Length == 0)
			return Json(new { error = "Name is missing" });
		Club club = JoinedClub(p.id);
		if (club == null)
			return Json(new { error = "You are not in a club." });
		club.Member(p.id).name = name;
		Touch(club);
		return Json(new { error = string.Empty });
	}

	// A report of a player (a chat line, a club, an event); the same report twice is refused.
	static object UserReport(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		int type;
		if (!int.TryParse(request["type"], out type) || type < 0)
			return Json(new { error = "bad report type" });
		Dictionary<string, string> report = request.fields.Where(f => f.Key != "accessToken").ToDictionary(f => f.Key, f => f.Value);
		if (UserReports.Any(r => r.Count == report.Count && !r.Except(report).Any()))
			return Json(new { error = "You have already sent this report." });
		UserReports.Add(report);
		Player target = Find(request["targetUserID"]);
		return Json(new { error = string.Empty, message = "Thank you, your report about " + (target != null ? target.name : "this player") + " was sent." });
	}

	// The owner's club (club) starts an event of a tier (type).
	static object EventCreate(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = ClubById(request["club"]);
		if (club == null || club.ownerId != p.id)
			return Json(new { error = "Only a club's owner can start its event." });
		if (club.clubEvent != null)
			return Json(new { error = club.name + " has an event already." });
		int type;
		int.TryParse(request["type"], out type);
		club.clubEvent = new ClubEvent { id = nextClubEventId++, type = type, title = request["title"], description = request["description"] };
		Touch(club);
		return Json(new { error = string.Empty, club_event = EventJson(club) });
	}

	// The club's event (event) moves up to a higher tier (type); its scores stay.
	static object EventUpgrade(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = ClubById(request["club"]);
		if (club == null || club.ownerId != p.id)
			return Json(new { error = "Only a club's owner can upgrade its event." });
		if (club.clubEvent == null || club.clubEvent.id.ToString() != request["event"])
			return Json(new { error = "There is no such event." });
		int type;
		if (!int.TryParse(request["type"], out type) || type <= club.clubEvent.type)
			return Json(new { error = "An event only moves up a tier." });
		club.clubEvent.type = type;
		club.clubEvent.title = request["title"];
		club.clubEvent.description = request["description"];
		Touch(club);
		return Json(new { error = string.Empty, club_event = EventJson(club) });
	}

	// The scores of the player's club event, best first.
	static object EventScores(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		Club club = JoinedClub(p.id);
		if (club == null)
			return Json(new { error = "You are not in a club." });
		var scores = club.clubEvent == null ? new Dictionary<string, int>() : club.clubEvent.scores;
		return Json(new
		{
			error = string.Empty,
			scores = scores.OrderByDescending(s => s.Value).Select(s =>
			{
				ClubMember m = club.Member(s.Key);
				Player player = Find(s.Key);
				return new { guid = s.Key, name = m != null ? m.name : player != null ? player.name : s.Key, score = s.Value };
			}).ToArray(),
		});
	}
}
