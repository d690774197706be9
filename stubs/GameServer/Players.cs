// Game server stand-in: the players it knows (signed in through sign_in.jsp), their uploaded stats,
// avatars, daily logins, rewards, reports and reviews, and the pages that read and change them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static partial class GameServer
{
	class Player
	{
		public string id, name, bundle, token, country = "ae";
		public long joined, lastOnline, lastHeartbeat;
		public readonly HashSet<string> days = new HashSet<string>();
		// The stats GameData uploads, by field name (MYXP, day_xp, ConeEasyCount, GamesWon, ...).
		public readonly Dictionary<string, double> stats = new Dictionary<string, double>();
		public int sessions, bonusXP, streak, milestones;
		public string lastDaily, banMessage;
		public long bannedUntil;
		public byte[] avatar;
		public readonly List<Reward> rewards = new List<Reward>();
		public readonly HashSet<string> reportedBy = new HashSet<string>();
		public readonly Dictionary<string, int> ratings = new Dictionary<string, int>();

		public double Stat(string name) { double v; return stats.TryGetValue(name, out v) ? v : 0; }
		public int XP { get { return (int)Stat("MYXP") + bonusXP; } }
	}

	class Reward
	{
		public int id;
		public string type, name, message;
		public string[] products;
		public long start;
		public bool claimed;
	}

	static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	static int nextRewardId = 1;

	/// <summary>Seconds the game waits between heartbeats (heart_beat.jsp's reply).</summary>
	public static int HeartbeatRefresh = 60;
	// XP for each day of a login streak, the streak that wins a reward, and the XP of each reward.
	const int DailyXPPerDay = 10, StreakDays = 7, XPMilestone = 1000;

	// On one bundle the game sends the player's own id with a "_#$_bundle" suffix.
	static Player Find(string id)
	{
		int marker = id.IndexOf("_#$_", StringComparison.Ordinal);
		Player p;
		return players.TryGetValue(marker < 0 ? id : id.Substring(0, marker), out p) ? p : null;
	}

	// The player of a request that carries its access token, null when the token isn't the one given.
	static Player SignedIn(Request request, string tokenField)
	{
		Player p = Find(request["userID"]);
		return p != null && p.token == request[tokenField] ? p : null;
	}

	static string Today(int daysAgo = 0)
	{
		return DateTime.UtcNow.AddDays(-daysAgo).ToString("yyyyMMdd");
	}

	static void Seen(Player p)
	{
		p.lastOnline = Now();
		p.days.Add(Today());
	}

	// 1 + the number of players of the list ahead of the player.
	static int RankOf(IEnumerable<Player> list, Player p, Func<Player, double> score)
	{
		return p == null ? 0 : 1 + list.Count(o => score(o) > score(p));
	}

	static object SignIn(Request request)
	{
		string id = request["userID"];
		if (id.Length == 0)
			return Json(new { error = "no user id", accessToken = string.Empty });
		Player p = Find(id);
		if (p == null)
			players[id] = p = new Player { id = id, joined = Now() };
		p.name = request["name"].Length > 0 && p.name == null ? request["name"] : p.name ?? id;
		p.bundle = request["bundle"];
		p.token = Guid.NewGuid().ToString("N");
		Seen(p);
		return Json(new { error = string.Empty, accessToken = p.token });
	}

	static readonly string[] NotStats = { "userID", "accessToken", "bundle", "name", "sessions" };

	// The stats come as one field each; reaching each XPMilestone wins a reward.
	static object UploadData(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { error = "not signed in" });
		if (request["name"].Length > 0)
			p.name = request["name"];
		foreach (var field in request.fields)
		{
			double value;
			if (!NotStats.Contains(field.Key) && double.TryParse(field.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				p.stats[field.Key] = value;
		}
		int count;
		if (int.TryParse(request["sessions"], out count))
			p.sessions += count;
		Seen(p);
		while (p.XP >= (p.milestones + 1) * XPMilestone)
		{
			p.milestones++;
			AddReward(p, "Score", p.milestones * XPMilestone + " XP", "You reached " + p.milestones * XPMilestone + " XP", "nos_5");
		}
		return Json(new { error = string.Empty, rank = RankOf(Board(p.bundle), p, o => o.XP) });
	}

	static void AddReward(Player p, string type, string name, string message, params string[] products)
	{
		p.rewards.Add(new Reward { id = nextRewardId++, type = type, name = name, message = message, products = products, start = Now() });
	}

	static IEnumerable<Player> Board(string bundle)
	{
		return players.Values.Where(o => o.bundle == bundle);
	}

	static string AvatarUrl(Player p)
	{
		return p.avatar == null ? string.Empty : Url + "avatar.jsp?userID=" + Uri.EscapeDataString(p.id);
	}

	static object ProfileInfo(Request request)
	{
		Player p = Find(request["userID"]);
		if (p == null)
			return Json(new { error = "unknown player" });
		List<Player> board = Board(p.bundle).ToList();
		int played = (int)p.Stat("GamesPlayed"), won = (int)p.Stat("GamesWon");
		// The player's club (its picture is its owner's, as the club list shows it) and friends.
		Club club = JoinedClub(p.id);
		Player owner = club == null ? null : Find(club.ownerId);
		return Json(new
		{
			error = string.Empty,
			name = p.name,
			overall_rank = RankOf(board, p, o => o.XP),
			country_rank = RankOf(board.Where(o => o.country == p.country), p, o => o.XP),
			current_xp = p.XP,
			like_count = (int)p.Stat("LikesGiven"),
			multi_cones = (int)p.Stat("ConeMultiCount"),
			join_date = (p.joined / 1000).ToString(),
			last_online = (p.lastOnline / 1000).ToString(),
			is_online = Now() - p.lastHeartbeat < 2000L * HeartbeatRefresh,
			no_club = club == null,
			club_name = club == null ? string.Empty : club.name,
			club_rank = club == null ? 0 : 1 + clubs.Count(c => c.Points > club.Points),
			club_members_count = club == null ? 0 : club.members.Count,
			club_image_url = owner == null ? string.Empty : AvatarUrl(owner),
			cars_owned = 0,
			days_played = p.days.Count,
			friends_count = friendships.Count(f => f.Item1 == p.id || f.Item2 == p.id),
			// won, loss, crash, draw, disconnect
			game_result = new[] { won, played - won, 0, 0, 0 },
			rating = p.ratings.Count == 0 ? 0.0 : p.ratings.Values.Average(),
			rating_count = p.ratings.Count,
			country = p.country,
			favourite_car = string.Empty,
			favourite_area = string.Empty,
			avatar_url = AvatarUrl(p),
		});
	}

	/// <summary>Bans the player userId for a while; get_player_config.jsp tells the player.</summary>
	public static void Ban(string userId, string message, TimeSpan length)
	{
		lock (sync)
		{
			Player p = Find(userId);
			p.banMessage = message;
			p.bannedUntil = Now() + (long)length.TotalMilliseconds;
		}
	}

	// timeRemain: when the ban ends, in the server's milliseconds (as PlayerConfig.timeLeft reads it).
	static object PlayerConfig(Request request)
	{
		Player p = Find(request["userID"]);
		bool banned = p != null && p.bannedUntil > Now();
		return Json(new { banned = banned, message = banned ? p.banMessage : string.Empty, timeRemain = banned ? p.bannedUntil.ToString() : "0" });
	}

	static object PlayerInfo(Request request)
	{
		Player p = Find(request["userID"]);
		if (p == null)
			return Json(new { error = "unknown player", avatar_url = string.Empty, country_code = string.Empty });
		return Json(new { error = string.Empty, avatar_url = AvatarUrl(p), country_code = p.country });
	}

	static object UploadAvatar(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		byte[] image;
		if (p == null || !request.files.TryGetValue("image", out image) || image.Length == 0)
			return Json(new { error = p == null ? "not signed in" : "no image" });
		p.avatar = image;
		return Json(new { error = string.Empty, avatar_url = AvatarUrl(p) });
	}

	static object Avatar(Request request)
	{
		Player p = Find(request["userID"]);
		return p == null ? null : p.avatar;
	}

	// Both boards post here: the cone board posts its counts and "limit" and gets its ranks among the
	// players' counts; the tabbed board posts the player's id and gets every list and its ranks.
	static object GetScore(Request request)
	{
		List<Player> board = Board(request["bundle"]).ToList();
		int limit;
		if (!int.TryParse(request["limit"], out limit) || limit <= 0)
			limit = 10;
		Func<Func<Player, double>, object[]> top = score => board.OrderByDescending(score).Take(limit)
			.Select(o => (object)new { name = o.name, score = (int)score(o), guid = o.id, country_code = o.country }).ToArray();
		Func<string, Func<Player, double>> stat = name => o => o.Stat(name);
		Player me = request["userID"].Length > 0 ? Find(request["userID"]) : null;
		if (me == null)
		{
			// A posted count ranks after every player with more.
			Func<string, string, int> rank = (field, name) =>
			{
				double posted;
				double.TryParse(request[field], NumberStyles.Float, CultureInfo.InvariantCulture, out posted);
				return 1 + board.Count(o => o.Stat(name) > posted);
			};
			Func<Player, double> coneXP = o => (int)o.Stat("ConeEasyCount") / 10 + (int)o.Stat("ConeMediumCount") / 5 + (int)o.Stat("ConeHardCount") / 3 + (int)o.Stat("ConeMultiCount") / 2;
			double xp;
			double.TryParse(request["score"], NumberStyles.Float, CultureInfo.InvariantCulture, out xp);
			return Json(new
			{
				succeed = true,
				rank = 1 + board.Count(o => coneXP(o) > xp),
				easy_rank = rank("easy_score", "ConeEasyCount"),
				medium_rank = rank("medium_score", "ConeMediumCount"),
				hard_rank = rank("hard_score", "ConeHardCount"),
				multi_rank = rank("multi_score", "ConeMultiCount"),
				easy_scores = top(stat("ConeEasyCount")),
				medium_scores = top(stat("ConeMediumCount")),
				hard_scores = top(stat("ConeHardCount")),
				multi_scores = top(stat("ConeMultiCount")),
			});
		}
		List<Player> country = board.Where(o => o.country == me.country).ToList();
		Func<Player, double> xpOf = o => o.XP;
		return Json(new
		{
			succeed = true,
			country_code = me.country,
			rank = RankOf(board, me, xpOf),
			country_rank = RankOf(country, me, xpOf),
			day_rank = RankOf(board, me, stat("day_xp")),
			week_rank = RankOf(board, me, stat("week_xp")),
			month_rank = RankOf(board, me, stat("month_xp")),
			competition_rank = RankOf(board, me, stat("week_xp")),
			easy_rank = RankOf(board, me, stat("ConeEasyCount")),
			medium_rank = RankOf(board, me, stat("ConeMediumCount")),
			hard_rank = RankOf(board, me, stat("ConeHardCount")),
			multi_rank = RankOf(board, me, stat("ConeMultiCount")),
			like_rank = RankOf(board, me, stat("LikesGiven")),
			goal_rank = RankOf(board, me, stat("GoalCount")),
			overall_scores = top(xpOf),
			country_scores = country.OrderByDescending(xpOf).Take(limit).Select(o => new { name = o.name, score = o.XP, guid = o.id, country_code = o.country }).ToArray(),
			day_scores = top(stat("day_xp")),
			week_scores = top(stat("week_xp")),
			month_scores = top(stat("month_xp")),
			competition_scores = top(stat("week_xp")),
			easy_scores = top(stat("ConeEasyCount")),
			medium_scores = top(stat("ConeMediumCount")),
			hard_scores = top(stat("ConeHardCount")),
			multi_scores = top(stat("ConeMultiCount")),
			like_scores = top(stat("LikesGiven")),
			goal_scores = top(stat("GoalCount")),
		});
	}

	// The first call of a day gives XP for each day of the login streak; a missed day starts the
	// streak again, and a full streak wins a reward.
	static object DailyXp(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { Error = "not signed in" });
		int xp = 0;
		if (p.lastDaily != Today())
		{
			p.streak = p.lastDaily == Today(1) && p.streak < StreakDays ? p.streak + 1 : 1;
			p.lastDaily = Today();
			xp = DailyXPPerDay * p.streak;
			p.bonusXP += xp;
			if (p.streak == StreakDays)
				AddReward(p, "Daily", StreakDays + " days", "You played " + StreakDays + " days in a row", "nos_10");
		}
		Seen(p);
		return Json(new
		{
			Error = string.Empty,
			RewardXP = xp,
			RewardDays = StreakDays,
			ConsecutiveDays = p.streak,
			Image = string.Empty,
			Text = xp > 0 ? "Day " + p.streak + ": +" + xp + " XP" : string.Empty,
		});
	}

	static object RewardJson(Reward r)
	{
		string start = DateTimeOffset.FromUnixTimeMilliseconds(r.start).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
		return new
		{
			Type = r.type, ID = r.id, Name = r.name, Message = r.message, NumberOfWinners = 1,
			Start = start, End = start, Now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
			ImageURL = string.Empty, ImageURL2 = string.Empty, CompetitionURL = string.Empty,
			Rewards = r.products, AllCompetitionID = new int[0],
		};
	}

	static object GetRewards(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { Error = "not signed in" });
		return Json(new { Error = string.Empty, WinRewards = p.rewards.Where(r => !r.claimed).Select(RewardJson).ToArray() });
	}

	// "ids": the rewards claimed, comma separated; the reply lists those given now.
	static object ClaimRewards(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { Error = "not signed in" });
		var ids = request["ids"].Split(',');
		List<Reward> given = p.rewards.Where(r => !r.claimed && ids.Contains(r.id.ToString())).ToList();
		if (given.Count == 0)
			return Json(new { Error = "nothing to claim" });
		foreach (Reward r in given)
			r.claimed = true;
		return Json(new { Error = string.Empty, WinRewards = given.Select(RewardJson).ToArray() });
	}

	static object HeartBeat(Request request)
	{
		Player p = Find(request["userID"]);
		if (p == null)
			return Json(new { error = "unknown player", refresh = HeartbeatRefresh });
		p.lastHeartbeat = Now();
		Seen(p);
		return Json(new { error = string.Empty, refresh = HeartbeatRefresh });
	}

	static object AddReport(Request request)
	{
		Player from = SignedIn(request, "token");
		if (from == null)
			return Json(new { error = "not signed in" });
		Player to = Find(request["to"]);
		if (to == null)
			return Json(new { error = "unknown player" });
		if (request["comment"].Trim().Length == 0)
			return Json(new { error = "empty report" });
		if (!to.reportedBy.Add(from.id))
			return Json(new { error = "You have already reported " + to.name + "." });
		return Json(new { error = string.Empty, message = "Thank you, " + to.name + " has been reported." });
	}

	// A rating from 1 to 5; the reply holds the player's new average.
	static object PostReview(Request request)
	{
		Player from = SignedIn(request, "token");
		Player to = Find(request["to"]);
		int rating;
		if (from == null || to == null || !int.TryParse(request["rating"], out rating) || rating < 1 || rating > 5)
			return Json(new { error = from == null ? "not signed in" : to == null ? "unknown player" : "bad rating" });
		if (from == to)
			return Json(new { error = "you can't rate yourself" });
		to.ratings[from.id] = rating;
		return Json(new { error = string.Empty, rating = to.ratings.Values.Average(), rating_count = to.ratings.Count });
	}
}
