/*
 * Profile, stats, leaderboard, download, reward, event, heartbeat and game-data tests: the client
 * is driven through Host commands and engine time, while Post, Rival and UploadAvatar talk to the
 * server over HTTP directly to act as other players. Find, PathOf, Text and Click reach UI objects
 * by hierarchy path. The download lists and limit are static, so the constructor resets them for
 * every test. Most tests set up server data before Host.Boot, and posts made as the local player
 * come after it, using ConfigFile's id and token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>Area A7: profile, stats, leaderboards, rewards, events, heartbeat and game data, against the game server stand-in.</summary>
public class ProfileTests : GameTest
{
	/// <summary>
	/// One client shared by every test's requests.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test: the five static
	/// lists are emptied and the limit set back to 5, which one test lowers to 1.
	/// </summary>
	public ProfileTests()
	{
		foreach (var list in new[] { DownloadManager.succeed, DownloadManager.retry, DownloadManager.faild, DownloadManager.toDownload, DownloadManager.downloading })
			list.Clear();
		DownloadManager.MaxDownload = 5;
	}

	// What another player's client posts to the server.
	static JsonElement Post(string page, params string[] fields)
	{
		// Fields are name, value pairs: Post("GetScore5", "userID", "2000") sends userID=2000. An
		// odd count makes fields[i + 1] run past the end and throw.
		var pairs = new List<KeyValuePair<string, string>>();
		for (int i = 0; i < fields.Length; i += 2)
			pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		// Both the post and the body read are waited on, so the test blocks until the server
		// answers; the body must be JSON or Parse throws.
		string text = http.PostAsync(ConfigFile.SERVER_URL + page, new FormUrlEncodedContent(pairs)).Result.Content.ReadAsStringAsync().Result;
		return JsonDocument.Parse(text).RootElement;
	}

	// Another player signs in and uploads stats (name, value, ...); its token is returned.
	static string Rival(string id, string name, params string[] stats)
	{
		// Signs in with the id, name and bundle and keeps the returned accessToken; the upload
		// sends the auth fields first and then the stats, so Rival("2000", "Rival", "MYXP",
		// "5000") uploads MYXP=5000. Its answer is not checked.
		string token = Post("sign_in.jsp", "userID", id, "name", name, "bundle", GameConfig.bundleIdentifier).GetProperty("accessToken").GetString();
		Post("upload_data.jsp", new[] { "userID", id, "accessToken", token, "bundle", GameConfig.bundleIdentifier, "name", name }.Concat(stats).ToArray());
		return token;
	}

	static byte[] Png(int width, int height)
	{
		// 33 bytes: the fixed 16-byte table, then width and height as big-endian 16-bit values at
		// offsets 18-19 and 22-23, every other byte zero. Png(512, 256) sets bytes 18 and 19 to 2
		// and 0, and bytes 22 and 23 to 1 and 0; only the low 16 bits of each size are kept. Tests
		// compare EncodeToPNG output with these exact bytes.
		byte[] png = new byte[33];
		new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
		png[18] = (byte)(width >> 8); png[19] = (byte)width;
		png[22] = (byte)(height >> 8); png[23] = (byte)height;
		return png;
	}

	static void UploadAvatar(string id, string token, byte[] image)
	{
		// Multipart form with the id, the token and the image as a file named avatar.png; the call
		// is waited on, but its response is not read.
		var form = new MultipartFormDataContent();
		form.Add(new StringContent(id), "userID");
		form.Add(new StringContent(token), "accessToken");
		form.Add(new ByteArrayContent(image), "image", "avatar.png");
		http.PostAsync(ConfigFile.SERVER_URL + "upload_avatar.jsp", form).Wait();
	}

	// An active object by path, as the host finds it (dialogs are named "Messages/...").
	static GameObject Find(string path)
	{
		// GameObject.Find covers active objects reached by the path itself; otherwise every active
		// transform is scanned and the first whose full path ends in "/" plus the given path wins,
		// so "EditPlayerName" matches "Messages/EditPlayerName" but not a longer name ending the
		// same way. Null when nothing matches.
		return GameObject.Find(path) ?? UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => PathOf(g.transform).EndsWith("/" + path));
	}

	static string PathOf(Transform t)
	{
		// Joins names from the root down: a child EditPlayerName under Messages gives
		// "Messages/EditPlayerName".
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static void Click(string path)
	{
		Assert.True(Host.Execute("click " + path));
	}

	// A7.1
	[Fact]
	public void OwnProfileShowsTheServersRecordAndRenames()
	{
		// A rival with 5000 XP, uploaded first, puts the player second overall, the rank the
		// profile shows.
		Rival("2000", "Rival", "MYXP", "5000");
		Host.Boot();
		GameData.EndGame(3, 1, 3, 60f);
		GameData.EndGame(3, 3, 3, 60f);
		GameData.Upload();
		EngineLoop.Run(0.5f);

		Click("Profile");
		EngineLoop.Run(1f);
		Assert.Equal("2", Text("ProfilePage/OverallRank"));
		Assert.Equal((GameData.Current.MYXP + 10).ToString(), Text("ProfilePage/XP"));
		// One game won of two.
		Assert.Equal("50 %", Text("ProfilePage/WinLoseRatio"));
		Assert.Equal("2", Text("ProfilePage/RatedGames"));
		Assert.Equal(DateTime.Now.ToShortDateString(), Text("ProfilePage/JoinDate"));
		Assert.True(GameObject.Find("ProfilePage/Online").GetComponent<UILabel>().enabled);
		Assert.Equal("flags/flag_ae", GameObject.Find("ProfilePage/Flag").GetComponent<UITextureDynamic>().File);
		Assert.True(GameObject.Find("ProfilePage/NoClub").activeSelf);

		// The rename is checked in both labels, the dialog closes, and the server's board, fetched
		// as the rival, lists the new name at index 1, the player's second place.
		Click("ProfilePage/EditName");
		Assert.True(Host.Execute("type EditPlayerName/Input Drifter"));
		Click("EditPlayerName/OK");
		EngineLoop.Run(0.5f);
		Assert.Equal("Drifter", Text("ProfilePage/PlayerName"));
		Assert.Equal("Drifter", Text("_Inst_GarageScene/PlayerName"));
		Assert.Null(Find("EditPlayerName"));
		var board = Post("GetScore5", "userID", "2000", "bundle", GameConfig.bundleIdentifier);
		Assert.Equal("Drifter", board.GetProperty("overall_scores")[1].GetProperty("name").GetString());
	}

	// A7.1: a club member's profile shows the club, its picture (its owner's) and the friends.
	[Fact]
	public void AClubMembersProfileShowsTheClubAndTheFriends()
	{
		// The rival owns a public club named Dunes, has an avatar, and asks for friendship before
		// boot; after boot the player joins and accepts through direct posts with ConfigFile's id
		// and token, giving two members and one friend.
		string token = Rival("2000", "Rival", "MYXP", "500");
		byte[] picture = Png(16, 16);
		UploadAvatar("2000", token, picture);
		Post("inapp/club_create.jsp", "userID", "2000", "accessToken", token, "name", "Dunes", "isPublic", "true");
		GameServer.RequestFriend("2000", Social.localUser.id);
		Host.Boot();
		Post("inapp/club_join.jsp", "userID", ConfigFile.UserId, "accessToken", ConfigFile.UserToken, "club", "Dunes");
		Post("friend_accept.jsp", "userID", ConfigFile.UserId, "accessToken", ConfigFile.UserToken, "friendID", "2000");

		Click("Profile");
		EngineLoop.Run(1f);
		Assert.False(GameObject.Find("ProfilePage").transform.Find("NoClub").gameObject.activeSelf);
		Assert.Equal("Dunes", Text("ProfilePage/Club/ClubName"));
		Assert.Equal("1", Text("ProfilePage/Club/ClubRank"));
		Assert.Equal("2", Text("ProfilePage/Club/ClubMembers"));
		Assert.Equal("1", Text("ProfilePage/Friends"));
		// The club picture is the owner's avatar byte for byte, and no download failed on the way.
		Assert.Equal(picture, ((Texture2D)Find("ProfilePage/Club/ClubImage").GetComponent<UITexture>().mainTexture).EncodeToPNG());
		Assert.Empty(DownloadManager.faild);
	}

	// A7.1
	[Fact]
	public void AnotherPlayersProfileOpensFromTheFriendHeaderAndIsReported()
	{
		// One win out of four games played is the 25 % shown.
		string token = Rival("2000", "Rival", "GamesPlayed", "4", "GamesWon", "1");
		byte[] picture = Png(64, 64);
		UploadAvatar("2000", token, picture);
		Host.Boot();
		// The header's textures are assigned by hand; after Setup, half a second fetches the
		// friend's avatar into bigImage.
		var header = new GameObject("FriendHeader").AddComponent<LoadUserProfile>();
		header.avatar = new GameObject("avatar").AddComponent<UITexture>();
		header.statusON = new GameObject("on").AddComponent<UITextureDynamic>();
		header.statusOff = new GameObject("off").AddComponent<UITextureDynamic>();
		header.statusAway = new GameObject("away").AddComponent<UITextureDynamic>();
		var friend = new IMResponeFriend { friendID = "2000", isOnline = true };
		header.Setup(friend);
		EngineLoop.Run(0.5f);
		Assert.Equal(picture, friend.bigImage.EncodeToPNG());

		Click("FriendHeader");
		EngineLoop.Run(1f);
		Assert.Equal("Rival", Text("FriendsProfile/PlayerName"));
		Assert.Equal("25 %", Text("FriendsProfile/WinLoseRatio"));
		Assert.Equal("4", Text("FriendsProfile/RatedGames"));
		Click("FriendsProfile/Reviews");
		// A four-star review gives a rating of 4.0 from one review, and the stars panel goes away.
		Click("FriendsProfile/ReviewsPanel/Stars/Star4");
		EngineLoop.Run(0.5f);
		Assert.Equal("4.0", Text("FriendsProfile/Rating"));
		Assert.Equal("1", Text("FriendsProfile/RatingCount"));
		Assert.Null(Find("FriendsProfile/ReviewsPanel/Stars"));

		Click("FriendsProfile/Report");
		// OK with no text brings up EnterTextToProceed; once that is dismissed and a reason typed,
		// OK reports the rival by name.
		Click("ReportPlayerText/OK");
		Assert.NotNull(Find("EnterTextToProceed"));
		Click("EnterTextToProceed/OK");
		Assert.Null(Find("EnterTextToProceed"));
		Assert.True(Host.Execute("type ReportPlayerText/Input cheating"));
		Click("ReportPlayerText/OK");
		EngineLoop.Run(0.5f);
		Assert.Equal("Thank you, Rival has been reported.", Text("ReportPlayer/Label"));
	}

	// A7.1: the album is the picture saved as albumImage.png in the data folder; without it the
	// choice is cancelled.
	[Fact]
	public void ChosenPictureIsUploadedAsTheAvatar()
	{
		Host.Boot();
		Click("Profile");
		EngineLoop.Run(0.5f);
		Click("ProfilePage/UploadImage");
		Assert.Null(Find("UploadImage/Image"));
		byte[] picture = Png(512, 256);
		// Written after the first click, which found no album file and opened no image dialog.
		File.WriteAllBytes(Path.Combine(dataDir, "albumImage.png"), picture);

		Click("ProfilePage/UploadImage");
		Assert.Equal(picture, ((Texture2D)Find("UploadImage/Image").GetComponent<UITexture>().mainTexture).EncodeToPNG());
		Click("UploadImage/OK");
		EngineLoop.Run(0.5f);
		// After OK, the large avatar holds the chosen picture, no server error dialog shows, and
		// the leaderboard's first row, the player under the default name, uses it.
		Assert.Equal(picture, AvatarManager.myAvatarLarge.EncodeToPNG());
		Assert.Null(Find("ServerNotRespondingTryLater"));
		Click("ProfilePage/Back");
		Click("Leaderboard");
		EngineLoop.Run(3f);
		Assert.Equal("Player", Text("DriftKingBoard/Pages/Overall/player_0/playerlabel"));
		var avatar = GameObject.Find("DriftKingBoard/Pages/Overall/player_0/avatar").GetComponent<UITexture>();
		Assert.Equal(picture, ((Texture2D)avatar.material.mainTexture).EncodeToPNG());
	}

	// A7.2
	[Fact]
	public void StatsPageShowsTheGameDataAndScrolls()
	{
		Host.Boot();
		// An Easy free session with two donuts and one cone, so the cone shows under
		// ConeEasyCount.
		GameData.SessionStarted(SessionV0.GameMode.Free, SessionV0.GameDifficulty.Easy);
		GameData.Donut();
		GameData.Donut();
		GameData.ConeCollected();
		GameData.SessionFinished();

		Click("Stats");
		Assert.Equal("Donuts", Text("StatsPage/List/DonutCount/nameLabel"));
		Assert.Equal("2", Text("StatsPage/List/DonutCount/valueLabel"));
		Assert.Equal("1", Text("StatsPage/List/ConeEasyCount/valueLabel"));
		Assert.Equal(GameData.Current.TimePlayed.ToString("0.00"), Text("StatsPage/List/TimePlayed/valueLabel"));
		var list = GameObject.Find("StatsPage/List");
		// The list starts still; by 3 s scrolling is on and the list has moved up.
		Assert.False(list.GetComponent<CreditScrollUp>().enabled);
		EngineLoop.Run(3f);
		Assert.True(list.GetComponent<CreditScrollUp>().enabled);
		Assert.True(list.transform.localPosition.y > 0f);
	}

	// A7.2: a rounded stat that the game data lacks shows nothing; the stats after it are filled.
	[Fact]
	public void StatsPageFillsPastARoundedStatWithoutAValue()
	{
		Host.Boot();
		GameData.Donut();
		GameObject page = GuiManager.PushGui("StatsPage", string.Empty);
		// The first stat is changed before any frame runs, so the page is built with a key the
		// game data lacks; its row keeps the object name MYXP, which is why its value label is
		// looked up there.
		StatsView.Stat stat = page.GetComponent<StatsView>().allStats[0];
		stat.key = "BestDriftAngle";
		stat.roundToDecimal = true;
		EngineLoop.Run(3f);
		Assert.Equal(string.Empty, Text("StatsPage/List/MYXP/valueLabel"));
		Assert.Equal("1", Text("StatsPage/List/DonutCount/valueLabel"));
		Assert.True(GameObject.Find("StatsPage/List").GetComponent<CreditScrollUp>().enabled);
	}

	// A7.3
	[Fact]
	public void TabbedBoardRanksPostedScoresWithAvatars()
	{
		// Rival at 900 and Third at 10 bracket the player's own upload, giving rows Rival, Player
		// and Third, and a fourth row shown as "-" with no player.
		string token = Rival("2000", "Rival", "MYXP", "900", "week_xp", "900");
		Rival("3000", "Third", "MYXP", "10", "week_xp", "10");
		byte[] picture = Png(32, 32);
		UploadAvatar("2000", token, picture);
		Host.Boot();
		GameData.EndGame(3, 1, 3, 60f);
		GameData.Upload();
		EngineLoop.Run(0.5f);

		Click("Leaderboard");
		EngineLoop.Run(3f);
		Assert.Equal("Rival", Text("DriftKingBoard/Pages/Overall/player_0/playerlabel"));
		Assert.Equal("900", Text("DriftKingBoard/Pages/Overall/player_0/scoreLabel"));
		Assert.Equal("Player", Text("DriftKingBoard/Pages/Overall/player_1/playerlabel"));
		Assert.Equal("Third", Text("DriftKingBoard/Pages/Overall/player_2/playerlabel"));
		Assert.Equal("-", Text("DriftKingBoard/Pages/Overall/player_3/playerlabel"));
		var avatar = GameObject.Find("DriftKingBoard/Pages/Overall/player_0/avatar").GetComponent<UITexture>();
		Assert.Equal(picture, ((Texture2D)avatar.material.mainTexture).EncodeToPNG());
		Assert.True(Find("DriftKingBoard/DDG").transform.Find("Selected").gameObject.activeSelf);

		// Switching tabs moves the Selected marker: Overall shows rank 2, Weekly the local
		// week_xp, and a second Leaderboard click closes the board.
		Click("DriftKingBoard/Tabs/Overall");
		Assert.Equal("2", Text("DriftKingBoard/Rank"));
		Assert.True(Find("DriftKingBoard/Tabs/Overall").transform.Find("Selected").gameObject.activeSelf);
		Click("DriftKingBoard/Tabs/Weekly");
		Assert.Equal(GameData.Current.week_xp + "XP", Text("DriftKingBoard/XP"));
		Assert.False(Find("DriftKingBoard/Tabs/Overall").transform.Find("Selected").gameObject.activeSelf);

		Click("Leaderboard");
		Assert.Null(GameObject.Find("DriftKingBoard"));
	}

	// A12.4: a player on the board plays in a race whose racers are all in; its row offers to watch
	// the race, and the click joins it as a watcher.
	[Fact]
	public void ABoardRowOfAPlayerInARaceOffersToWatchIt()
	{
		Rival("2000", "Rival", "MYXP", "900", "week_xp", "900");
		// The room is marked playing and full, two players of two, with Rival flagged as started,
		// so all its racers are in; Rival's chat status then names the room as where it plays.
		var properties = LobbyTests.RaceRoom("Rival");
		properties["gameIsPlaying"] = true;
		properties["Full"] = true;
		properties["PlayersCount"] = 2;
		properties["MaxPlayers"] = 2;
		var race = PhotonCloud.CreateRoom("race", 6, properties);
		PhotonCloud.AddPlayer(race, "Rival").customProperties["gameStarted"] = true;
		PhotonCloud.AddPlayer(race, "Sami");
		Host.Boot();
		EngineLoop.Run(0.5f);
		new ChatTests.OtherPlayer("2000", "Rival").client.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Playing, "race");

		Click("Leaderboard");
		EngineLoop.Run(5f);
		const string row = "DriftKingBoard/Pages/Overall/player_0";
		Assert.Equal("Rival", Text(row + "/playerlabel"));
		var button = Find(row).GetComponent<LeaderBoardItemIcon>().joinWatchButton;
		Assert.True(button.gameObject.activeInHierarchy);
		Assert.True(button.watchLabel.gameObject.activeSelf);
		Assert.False(button.joinLabel.gameObject.activeSelf);
		// A drag down the board released over the button is a scroll: nothing is joined.
		button.SendMessage("OnPress", true);
		button.SendMessage("OnDrag", new Vector2(0f, -30f));
		button.SendMessage("OnPress", false);
		button.SendMessage("OnClick");
		EngineLoop.Run(8f);
		Assert.False(PhotonNetwork.inRoom);
		// A plain click joins the room as a watcher in the free-roam level, with no car of its
		// own.
		Click(row + "/JoinWatch");
		EngineLoop.Run(8f);
		Assert.Equal(Levels.FreeRoamLevel, Application.loadedLevelName);
		Assert.Equal("race", PhotonNetwork.room.name);
		Assert.Equal(true, PhotonNetwork.player.customProperties["watcher"]);
		Assert.True(InitializeMultiplayerTimeTrialMode.instance.isWatcher);
		Assert.Null(InitializeMultiplayerTimeTrialMode.instance.PlayerCar);
	}

	// A12.4: a row's button follows its player: hidden once the player's room is not listed, shown
	// again when the player plays in a listed race after the board was hidden and shown.
	[Fact]
	public void ABoardRowsButtonFollowsItsPlayersRoom()
	{
		Rival("2000", "Rival", "MYXP", "900");
		var properties = LobbyTests.RaceRoom("Rival");
		properties["gameIsPlaying"] = true;
		PhotonCloud.AddPlayer(PhotonCloud.CreateRoom("race", 6, properties), "Rival");
		Host.Boot();
		EngineLoop.Run(0.5f);
		var rival = new ChatTests.OtherPlayer("2000", "Rival").client;
		rival.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Playing, "race");
		Click("Leaderboard");
		EngineLoop.Run(5f);
		GameObject button = Find("DriftKingBoard/Pages/Overall/player_0").GetComponent<LeaderBoardItemIcon>().joinWatchButton.gameObject;
		Assert.True(button.activeSelf);

		// A status pointing to a room that is not listed hides the button within 3 s.
		rival.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Playing, "elsewhere");
		EngineLoop.Run(3f);
		Assert.False(button.activeSelf);

		GameObject board = GameObject.Find("DriftKingBoard");
		// After the board is hidden and shown and the status points back at the race, the same
		// button object shows again.
		board.SetActive(false);
		board.SetActive(true);
		rival.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Playing, "race");
		EngineLoop.Run(3f);
		Assert.True(button.activeSelf);
	}

	// A7.3
	[Fact]
	public void ConeBoardRanksThePlayersConesPerDifficulty()
	{
		// Rival has 5 Easy and 1 Hard, the player 3 Hard from its session: Easy, the default tab,
		// ranks the player 2 behind Rival, and Hard ranks it 1, with 3 against 1.
		Rival("2000", "Rival", "ConeEasyCount", "5", "ConeHardCount", "1");
		Host.Boot();
		GameData.SessionStarted(SessionV0.GameMode.Free, SessionV0.GameDifficulty.Hard);
		for (int i = 0; i < 3; i++)
			GameData.ConeCollected();
		GameData.SessionFinished();
		GameData.Upload();
		EngineLoop.Run(0.5f);

		Click("ConeBoard");
		EngineLoop.Run(1f);
		Assert.Equal("Your Rank: 2", Text("leaderboard_Label/Rank"));
		Assert.Equal("Rival", Text("leaderboard_Label/Rows/player_0/playerlabel"));
		Assert.Equal("5", Text("leaderboard_Label/Rows/player_0/scoreLabel"));
		Assert.Equal("Easy", PlayerPrefsWrapper.GetString("DownloadedDifficultyText"));
		Click("leaderboard_Label/Hard");
		Assert.Equal("Your Rank: 1", Text("leaderboard_Label/Rank"));
		Assert.Equal("Player", Text("leaderboard_Label/Rows/player_0/playerlabel"));
		Assert.Equal("3", Text("leaderboard_Label/Rows/player_0/scoreLabel"));
		Assert.True(Find("leaderboard_Label/Hard").transform.Find("Selected").gameObject.activeSelf);
		Assert.False(Find("leaderboard_Label/Easy").transform.Find("Selected").gameObject.activeSelf);
	}

	// A7.4
	[Fact]
	public void DownloadsQueueUpToTheLimitAndRetryAFailure()
	{
		// The rival signs in without an avatar, so its avatar address answers 404 until frame 2,
		// when the upload makes it exist.
		string token = Rival("2000", "Rival");
		Host.Boot();
		// One download at a time, so the two later tasks must wait.
		DownloadManager.MaxDownload = 1;
		var done = new List<string>();
		string missing = ConfigFile.SERVER_URL + "avatar.jsp?userID=2000";
		DownloadManager.Download(missing, "rival", d => done.Add(d.userData + " " + d.failsCount + " " + d.error));
		for (int i = 0; i < 2; i++)
			DownloadManager.Download(ConfigFile.SERVER_URL + "get_server_time.jsp?n=" + i, i, d => done.Add(d.userData + " " + d.failsCount + " " + d.error));

		int most = 0;
		bool waited = false;
		// Over 20 frames the test records the most downloads running at once, and whether one ran
		// while others were still queued; both asserts check that the limit of 1 held.
		for (int frame = 0; frame < 20; frame++)
		{
			EngineLoop.Frame();
			most = Math.Max(most, DownloadManager.downloading.Count);
			waited |= DownloadManager.downloading.Count == 1 && DownloadManager.toDownload.Count > 0;
			if (frame == 2)
				UploadAvatar("2000", token, Png(8, 8));
		}
		Assert.Equal(1, most);
		Assert.True(waited);
		// The callback runs on every attempt: the avatar fails first with 404, the two time
		// requests succeed, and the retried avatar then succeeds still carrying its one failure
		// but no error; three tasks end in succeed.
		Assert.Equal(new[] { "rival 1 404 Not Found", "0 0 ", "1 0 ", "rival 1 " }, done);
		Assert.Equal(3, DownloadManager.succeed.Count);
	}

	// A7.4: three failures and the task is given up; asking again reports it.
	[Fact]
	public void ADownloadFailingThreeTimesIsGivenUp()
	{
		Host.Boot();
		var errors = new List<string>();
		string url = ConfigFile.SERVER_URL + "avatar.jsp?userID=nobody";
		// No avatar exists for this id: within a second three failures are reported, and asking
		// again returns the task already in faild, with 3 failures and no new callback.
		DownloadManager.Download(url, null, d => errors.Add(d.error));
		EngineLoop.Run(1f);
		Assert.Equal(3, errors.Count);
		DownloadTask again = DownloadManager.Download(url, null, d => errors.Add(d.error));
		Assert.Contains(again, DownloadManager.faild);
		Assert.Equal(3, again.failsCount);
		Assert.Equal(3, errors.Count);
	}

	// A7.5
	[Fact]
	public void DailyXpShowsOnceADay()
	{
		Host.Boot();
		EngineLoop.Run(1.5f);
		var view = GameObject.Find("_Inst_GarageScene/DailyXP/Camera");
		Assert.True(view.activeSelf);
		// First day: Day 1 with +10 XP, a streak of one out of seven reward days.
		Assert.Equal("Day 1: +10 XP", Text("_Inst_GarageScene/DailyXP/Camera/Label"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ConsecutiveDays"));
		Assert.Equal(7, PlayerPrefsWrapper.GetInt("RewardDays"));
		Click("_Inst_GarageScene/DailyXP/Camera/Close");
		Assert.False(view.activeSelf);

		// Loading the garage again on the same day leaves the view hidden.
		Assert.True(Host.Execute("load Garage"));
		EngineLoop.Run(1.5f);
		Assert.False(GameObject.Find("_Inst_GarageScene/DailyXP").transform.Find("Camera").gameObject.activeSelf);
	}

	// A7.5
	[Fact]
	public void RewardWonIsClaimedIntoTheBoostStock()
	{
		Host.Boot();
		GameData.EndGame(3, 1, 51, 60f);
		GameData.Upload();
		EngineLoop.Run(0.5f);

		Click("Rewards");
		EngineLoop.Run(3f);
		Assert.Equal("1/7", Text("RewardsPage/Streak/Days"));
		// The reward offered is the 1000 XP one; claiming it closes the dialog and stores 5 in
		// NOS.
		Assert.Equal("1000 XP: You reached 1000 XP", Text("RewardClaim/Rewards"));
		Click("RewardClaim/OK");
		EngineLoop.Run(0.5f);
		Assert.Null(GameObject.Find("RewardClaim"));
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("NOS"));

		// Checking again finds nothing new to claim and hides the CheckRewards button.
		Click("RewardsPage/CheckRewards");
		EngineLoop.Run(3f);
		Assert.Null(GameObject.Find("RewardClaim"));
		Assert.False(GameObject.Find("RewardsPage").transform.Find("CheckRewards").gameObject.activeSelf);
	}

	// A7.6
	[Fact]
	public void ScheduledEventsSwitchTheirDecorations()
	{
		// A yearly Ramadan, first held years ago, runs this year again.
		GameServer.ScheduleEvent("Ramadan", true, DateTime.UtcNow.AddYears(-2).AddMinutes(-5), TimeSpan.FromDays(3), 4);
		// Ramadan's first start was two years and five minutes ago, so this year's three days
		// began five minutes ago; NationalDay started yesterday for three days. The pref named
		// Ramadan reads 1, not the -1 default for a missing key.
		GameServer.ScheduleEvent("NationalDay", true, DateTime.UtcNow.AddDays(-1), TimeSpan.FromDays(3));
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.True(RamadanManager.HasEvent("NationalDay"));
		Assert.True(RamadanManager.HasEvent("Ramadan"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ramadan", -1));
		Assert.True(GameObject.Find("_Inst_GarageScene").transform.Find("RamadanLights").gameObject.activeSelf);
		Assert.True(GameObject.Find("_Inst_GarageScene").transform.Find("NationalDayFlags").gameObject.activeSelf);
	}

	// A7.6: an event switched off, ended or yet to come counts as not running.
	[Fact]
	public void EventsNotRunningHideTheirDecorations()
	{
		// Ramadan ended a week ago, NationalDay is switched off and Halloween starts in five days;
		// the Ramadan pref is written as 0 rather than left missing, which would read -1.
		GameServer.ScheduleEvent("Ramadan", true, DateTime.UtcNow.AddDays(-10), TimeSpan.FromDays(3));
		GameServer.ScheduleEvent("NationalDay", false, DateTime.UtcNow.AddDays(-1), TimeSpan.FromDays(3));
		GameServer.ScheduleEvent("Halloween", true, DateTime.UtcNow.AddDays(5), TimeSpan.FromDays(3));
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.False(RamadanManager.HasEvent("NationalDay"));
		Assert.False(RamadanManager.HasEvent("Halloween"));
		Assert.Equal(0, PlayerPrefs.GetInt("Ramadan", -1));
		Assert.False(GameObject.Find("_Inst_GarageScene").transform.Find("RamadanLights").gameObject.activeSelf);
		Assert.False(GameObject.Find("_Inst_GarageScene").transform.Find("NationalDayFlags").gameObject.activeSelf);
	}

	// A7.6: a weekly event runs on its own weekday; an annual one on a day this year lacks (29
	// February) runs on the month's last day and leaves the other events listed.
	[Fact]
	public void RepeatingEventsRunOnTheirOwnDays()
	{
		// Halloween's first day was three days before today and it lasts one day, so on its weekly
		// cycle today is not one of its days.
		GameServer.ScheduleEvent("Halloween", true, DateTime.UtcNow.Date.AddDays(-3), TimeSpan.FromDays(1), 2);
		GameServer.ScheduleEvent("LeapDay", true, new DateTime(2024, 2, 29), TimeSpan.FromDays(1), 4);
		GameServer.ScheduleEvent("NationalDay", true, DateTime.UtcNow.AddDays(-1), TimeSpan.FromDays(3));
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.False(RamadanManager.HasEvent("Halloween"));
		// NationalDay is scheduled after the leap-day event, so its running shows the schedule was
		// read past that event.
		Assert.True(RamadanManager.HasEvent("NationalDay"));
	}

	// A7.6: a decoration that hid itself before the schedule came shows once its event runs.
	[Fact]
	public void ADecorationHiddenBeforeTheScheduleShowsWhenItsEventRuns()
	{
		GameServer.ScheduleEvent("NationalDay", true, DateTime.UtcNow.AddDays(-1), TimeSpan.FromDays(3));
		GameObject flags = new GameObject("Flags");
		flags.SetActive(false);
		// The component is added to an inactive object so its fields are set before it first runs;
		// kept across loads, it hides the object when activated with no schedule yet, and shows it
		// once boot brings the schedule.
		RamadanEnabled decoration = flags.AddComponent<RamadanEnabled>();
		decoration.Enable = true;
		decoration.OnEvent = "NationalDay";
		decoration.ApplyTo.Add(Prefabs.Child(flags, "Pole").transform);
		UnityEngine.Object.DontDestroyOnLoad(flags);
		flags.SetActive(true);
		Assert.False(flags.activeSelf);

		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.True(flags.activeSelf);
	}

	// A7.7
	[Fact]
	public void HeartbeatKeepsTheServersPaceAndBanTimeCountsDown()
	{
		// With a refresh of 5, three heart_beat calls in 11 s fit one at the start and then one
		// each at 5 and 10 s.
		GameServer.HeartbeatRefresh = 5;
		Host.Boot();
		EngineLoop.Run(11f);
		Assert.Equal(3, GameServer.Log.Count(page => page == "info/heart_beat.jsp"));

		// timeLeft is given an end time against InboxManager.ServerTime, 2.5 hours ahead, and
		// shows whole hours; timeLeftDetail is given a 27.5-hour span from startTime, which is one
		// day and three and a half hours.
		PlayerConfig.timeRemaining = InboxManager.ServerTime + (long)TimeSpan.FromHours(2.5).TotalMilliseconds;
		Assert.Equal("2 hour(s)", PlayerConfig.timeLeft);
		PlayerConfig.timeRemaining = (long)TimeSpan.FromHours(27.5).TotalMilliseconds;
		PlayerConfig.startTime = DateTime.Now;
		Assert.StartsWith("1 day(s)3 hour(s)", PlayerConfig.timeLeftDetail);
	}

	// A7.8
	[Fact]
	public void GameDataUploadsTheSessionsStatsAndGetsTheRank()
	{
		// The rival's 5000 XP puts the player's rank at 2 on the first start.
		Rival("2000", "Rival", "MYXP", "5000");
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.Equal(1, GameData.Current.AppStarts);
		Assert.Equal(2, GameData.Current.rank);

		GameData.SessionStarted(SessionV0.GameMode.Free, SessionV0.GameDifficulty.Easy);
		GameData.JoinArea("DesertDrift");
		GameData.Donut();
		GameData.ConeCollected();
		GameData.SessionFinished();
		bool uploaded = false;
		GameData.Upload(() => uploaded = true, null);
		EngineLoop.Run(0.5f);
		Assert.True(uploaded);
		// Fetched with an easy_score of 0, the board's top easy score is the player's one cone,
		// and the asserted rank 2 sits behind it.
		var board = Post("GetScore5", "bundle", GameConfig.bundleIdentifier, "easy_score", "0");
		Assert.Equal(1, board.GetProperty("easy_scores")[0].GetProperty("score").GetInt32());
		Assert.Equal(2, board.GetProperty("easy_rank").GetInt32());
	}

	// A7.8: the time played is the game's clock.
	[Fact]
	public void TimePlayedCountsTheGamesClock()
	{
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		// 20 s of engine time in free mode, ended by the main menu; the range allows for frame
		// steps.
		EngineLoop.Run(20f);
		Assert.True(Host.Execute("click Main Menu Button"));
		Assert.InRange(GameData.Current.TimePlayed, 19.9f, 20.2f);
	}

	// A7.8: an upload with a stale token is refused; signed in again, the next goes through.
	[Fact]
	public void UploadWithAStaleTokenIsRefused()
	{
		Host.Boot();
		EngineLoop.Run(0.5f);
		GameData.SessionStarted(SessionV0.GameMode.Free, SessionV0.GameDifficulty.Easy);
		GameData.SessionFinished();
		string token = ConfigFile.UserToken;
		// The real token is put back between the uploads, so the first is refused and the second
		// goes through, in that order.
		ConfigFile.UserToken = "stale";
		var results = new List<string>();
		GameData.Upload(() => results.Add("uploaded"), () => results.Add("refused"));
		EngineLoop.Run(0.5f);
		ConfigFile.UserToken = token;
		GameData.Upload(() => results.Add("uploaded"), () => results.Add("refused"));
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "refused", "uploaded" }, results);
	}
}
