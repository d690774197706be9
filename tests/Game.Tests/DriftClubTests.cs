/*
 * End-to-end tests of the drift club screen against a local game server. Helpers post form data to
 * server pages as other players to set up clubs, members, scores and kicks. The game is then
 * booted, its UI driven by host commands, and simulated engine time advanced until the replies
 * arrive. Assertions read the rows of the on-screen lists, dialog texts, the club manager's state
 * and the server's request log. Static state such as the user token and the club purchase flag is
 * reset around each test, so every boot begins signed out and unpaid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>Area A9: drift clubs on the game server stand-in.</summary>
public class DriftClubTests : GameTest
{
	/// <summary>
	/// One shared client serves every post the helpers make; each request blocks on Result until
	/// its reply arrives.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	public DriftClubTests()
	{
		// The player signs in again at each boot; clubs and purchases start afresh.
		ConfigFile.UserToken = string.Empty;
		DriftClubManager.boughtClub = false;
		// Racer is the name the player's own rows show, which MyRow expects by default.
		PlayerPrefsWrapper.SetString("playerName", "Racer");
	}

	public override void Dispose()
	{
		// The purchase flag is static, so it is cleared again here to keep a later test from
		// inheriting a bought club.
		DriftClubManager.boughtClub = false;
		base.Dispose();
	}

	// What another player's game posts to a page of the server.
	static JsonElement Post(string page, params string[] fields)
	{
		// Fields come as name, value pairs: an odd count throws on the last index, and a repeated
		// name keeps its last value.
		var form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2)
			form[fields[i]] = fields[i + 1];
		// The call waits for the reply and parses it as JSON, so a page reply that is not JSON
		// throws here.
		string reply = http.PostAsync(GameServer.Url + page, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
		return JsonDocument.Parse(reply).RootElement;
	}

	// Another player, signed in with its XP uploaded; gives its access token.
	static string Other(string id, string name, int xp)
	{
		// The token from sign-in authorizes the XP upload that follows; that XP later sets the
		// player's club points and member row.
		string token = Post("sign_in.jsp", "userID", id, "name", name, "bundle", GameConfig.bundleIdentifier).GetProperty("accessToken").GetString();
		Post("upload_data.jsp", "userID", id, "accessToken", token, "MYXP", xp.ToString());
		return token;
	}

	// Another player's club; gives its PIN when private.
	static string OtherClub(string id, string name, int xp, string club, bool isPublic)
	{
		string token = Other(id, name, xp);
		JsonElement reply = Post("inapp/club_create.jsp", "userID", id, "accessToken", token, "name", club, "title", club + " crew",
			"description", "We drift.", "isPublic", isPublic.ToString(), "memberName", name);
		// The password is read whatever its JSON kind, so a public club also returns a value.
		return reply.GetProperty("club").GetProperty("club_info").GetProperty("password").ToString();
	}

	static void Join(string id, string token, string club, string name)
	{
		// An empty password is sent, and every caller here joins a club that was created public.
		Post("inapp/club_join.jsp", "userID", id, "accessToken", token, "club", club, "password", string.Empty, "name", name);
	}

	static void Click(string name)
	{
		Assert.True(Host.Execute("click " + name));
	}

	// Boots, lets the sign-in and the club info come, and opens the club screen from the garage.
	static DriftClubManager OpenClubs()
	{
		// Half a second lets the boot reach the garage before its club button is clicked, and 1.5
		// seconds more lets the club replies arrive.
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("DriftClubButton");
		EngineLoop.Run(1.5f);
		return DriftClubManager.instance;
	}

	// The player signed in before the game starts, with today's login XP given (as the garage asks
	// for it), so the club's first view counts it already.
	static string Me()
	{
		// Signs in with the local user's id and 0 uploaded XP, then requests the daily XP so the
		// server's count already includes it.
		string token = Other(Social.localUser.id, "Racer", 0);
		Post("get_daily_xp.jsp", "userID", Social.localUser.id, "accessToken", token, "bundle", GameConfig.bundleIdentifier);
		return token;
	}

	// The player's own club, made before the game starts.
	static void OwnClub(string name, bool isPublic)
	{
		Post("inapp/club_create.jsp", "userID", Social.localUser.id, "accessToken", Me(), "name", name, "title", name + " crew",
			"description", "We drift.", "isPublic", isPublic.ToString(), "memberName", "Racer");
	}

	// The player's row in a list of members: its XP is what the server counts.
	static string MyRow(int rank, string name = "Racer")
	{
		// The XP is read straight from the server, so the expected row matches whatever the daily
		// grant added.
		return rank + " " + name + " " + Post("profile_info.jsp", "userID", Social.localUser.id).GetProperty("current_xp").GetInt32();
	}

	static GameObject Find(string path)
	{
		return GameObject.Find("DriftClub/" + path);
	}

	static bool Active(string path)
	{
		GameObject go = Find(path);
		return go != null && go.activeInHierarchy;
	}

	// The name, rank and points of each filled row of a tab's list.
	static List<string> Rows(string tab)
	{
		var rows = new List<string>();
		// Six rows, Row0 to Row5, are checked. A row counts as filled only while its y scale is
		// above zero, because collapsed rows have it at zero.
		for (int i = 0; i <= 5; i++)
		{
			Transform row = Find(tab + "/List/Row" + i).transform;
			if (row.localScale.y > 0)
				rows.Add(row.Find("Rank").GetComponent<UILabel>().text + " " + row.Find("Name").GetComponent<UILabel>().text + " " + row.Find("Points").GetComponent<UILabel>().text);
		}
		return rows;
	}

	// The text of the dialog "Messages/name" when it is up.
	static string Dialog(string name)
	{
		// The dialog objects carry the whole "Messages/name" as their own name, so they are
		// matched by name rather than found by path.
		Transform dialog = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "Messages/" + name);
		return dialog == null ? null : dialog.Find("Label").GetComponent<UILabel>().text;
	}

	[Fact]
	public void JoinListShowsTheSearchByPointsAndJoinsAPrivateClubWithItsPin()
	{
		OtherClub("2001", "Ann", 100, "Slow", true);
		string pin = OtherClub("2002", "Bob", 500, "Fast", false);
		OtherClub("2003", "Cid", 300, "Mid", true);
		DriftClubManager clubs = OpenClubs();

		Assert.True(Active("JoinClub"));
		// Clubs are listed by points, highest first, with ranks from 1; Fast, the private club,
		// shows a lock on its row.
		Assert.Equal(new[] { "1 Fast 500", "2 Mid 300", "3 Slow 100" }, Rows("JoinClub"));
		Assert.Equal("lock", Find("JoinClub/List/Row1/Lock").GetComponent<UITextureDynamic>().File);

		Click("DriftClub/JoinClub/List/Row1/Join");
		Assert.True(Host.Execute("type Messages/EnterPassword/Input " + pin));
		Click("Messages/EnterPassword/OK");
		EngineLoop.Run(1.5f);

		Assert.Equal("Fast", clubs.joinedClub.club_info.name);
		Assert.True(Active("MyClub"));
		Assert.Equal("Fast", Find("MyClub/Name").GetComponent<UILabel>().text);
		// Bob's 500 outranks the player's own XP, which places the player second.
		Assert.Equal(new[] { "1 Bob 500", MyRow(2) }, Rows("MyClub"));
	}

	[Fact]
	public void CreatingAClubWaitsForItsPurchaseThenTheFormCreatesIt()
	{
		DriftClubManager clubs = OpenClubs();
		Click("DriftClub/JoinClub/CreateButton");
		Assert.True(Active("CreateClub/Info"));
		Click("DriftClub/CreateClub/Info/More");
		Assert.NotNull(GameObject.Find("ClubInfo"));
		Click("ClubInfo/OK");

		Click("DriftClub/CreateClub/Info/Buy");
		EngineLoop.Run(0.2f);
		// Buying without a paid product leaves the flag off and the form hidden, and a sent
		// success message changes nothing.
		Assert.False(DriftClubManager.boughtClub);
		Assert.False(Active("CreateClub/Form"));
		Assert.True(Active("CreateClub/Info/Buy"));
		// The host can't forge the purchase's reply.
		Assert.True(Host.Execute("send DriftClub/CreateClub OnBuyClubSucceed"));
		Assert.False(Active("CreateClub/Form"));

		GoogleIAB.SetPaidForTest(InAppProducts.clubInApp);
		Click("DriftClub/CreateClub/Info/Buy");
		EngineLoop.Run(0.2f);
		Assert.True(Active("CreateClub/Form"));
		Click("DriftClub/CreateClub/Form/Create");
		// An empty name is refused on the device, so no create request reaches the server.
		Assert.Equal("Name is missing", Dialog("CreateClubError"));
		Click("Messages/CreateClubError/OK");
		Assert.DoesNotContain("inapp/club_create.jsp", GameServer.Log);

		Assert.True(Host.Execute("type DriftClub/CreateClub/Form/Name Drifters"));
		// Clicking Public turns it off, as the created club comes out private with a four-digit
		// PIN.
		Click("DriftClub/CreateClub/Form/Public");
		Click("DriftClub/CreateClub/Form/Create");
		EngineLoop.Run(1.5f);

		string pin = clubs.ownedClub.club_info.password;
		Assert.Matches("^[0-9]{4}$", pin);
		Assert.Equal("Drifters Club created successfully.\n Your Password is : " + pin, Dialog("CreateClub"));
		Assert.False(clubs.ownedClub.club_info.isPublic);
		Assert.Equal("Drifters", clubs.joinedClub.club_info.name);
		// The creation uses up the purchase.
		Assert.False(DriftClubManager.boughtClub);
		Assert.True(Active("MyClub"));
	}

	[Fact]
	public void MyClubShowsTheMembersAndKicksLocksRenamesAndLeaves()
	{
		OwnClub("Crew", true);
		Join("2001", Other("2001", "Ann", 300), "Crew", "Ann");
		Join("2002", Other("2002", "Bob", 100), "Crew", "Bob");
		DriftClubManager clubs = OpenClubs();
		Assert.Equal("We drift.", Find("MyClub/Description").GetComponent<UILabel>().text);
		Assert.Equal(new[] { "1 Ann 300", "2 Bob 100", MyRow(3) }, Rows("MyClub"));

		// The owner ticks Bob in the settings and kicks him.
		Click("DriftClub/MyClub/Settings");
		// In settings the owner's own row, the third, has no select box, so only other members can
		// be ticked.
		Assert.False(Active("MyClub/List/Row3/Select"));
		Click("DriftClub/MyClub/List/Row2/Select");
		Click("DriftClub/MyClub/Kick");
		Assert.Equal("Kick Bob out of the club?", Dialog("KickPlayerFromClub"));
		Click("Messages/KickPlayerFromClub/OK");
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "1 Ann 300", MyRow(2) }, Rows("MyClub"));

		Click("DriftClub/MyClub/Lock");
		EngineLoop.Run(0.5f);
		// Lock toggles: the first click makes the club private with a four-digit password, and the
		// second makes it public again.
		Assert.False(clubs.joinedClub.club_info.isPublic);
		Assert.Matches("^[0-9]{4}$", clubs.ownedClub.club_info.password);
		Click("DriftClub/MyClub/Lock");
		EngineLoop.Run(0.5f);
		Assert.True(clubs.joinedClub.club_info.isPublic);

		// A new name reaches the page at the next poll for changes.
		clubs.ChangeName("Drifty");
		// 11 seconds cover the poll for changes, after which the player's row shows the new name.
		EngineLoop.Run(11f);
		Assert.Equal(new[] { "1 Ann 300", MyRow(2, "Drifty") }, Rows("MyClub"));

		Click("DriftClub/MyClub/Leave");
		EngineLoop.Run(1.5f);
		// Leaving clears the joined club, but the owned club is still kept.
		Assert.Null(clubs.joinedClub);
		Assert.Equal("Crew", clubs.ownedClub.club_info.name);
		Assert.True(Active("JoinClub"));
	}

	[Fact]
	public void TheFreeEventStartsAPaidTierStopsAtItsPurchaseAndScoresAreListed()
	{
		OwnClub("Crew", true);
		Join("2001", Other("2001", "Ann", 300), "Crew", "Ann");
		DriftClubManager clubs = OpenClubs();

		Click("DriftClub/MyClub/Event");
		Assert.True(Active("CreateEvent/PremiumReward"));
		Click("DriftClub/CreateEvent/Free");
		Assert.Equal("Start", Find("CreateEvent/Buy/Label").GetComponent<UILabel>().text);
		Click("DriftClub/CreateEvent/Buy");
		EngineLoop.Run(1.5f);
		// The free tier starts at once, without a purchase.
		Assert.Equal(DriftClubEventType.Free, clubs.joinedClub.club_event.type);
		Assert.True(Active("MyClub"));

		Click("DriftClub/MyClub/Event");
		Assert.True(Active("CreateEvent/PremiumReward"));
		Click("DriftClub/CreateEvent/Buy");
		EngineLoop.Run(1.5f);
		// With no tier product paid, Buy on the premium choice leaves the event free and sends no
		// upgrade request.
		Assert.Equal(DriftClubEventType.Free, clubs.joinedClub.club_event.type);
		Assert.DoesNotContain("inapp/event_upgrade.jsp", GameServer.Log);

		Assert.True(GameServer.AddEventScore("2001", 40));
		Assert.True(GameServer.AddEventScore(ConfigFile.UserId, 70));
		Assert.True(GameServer.AddEventScore("2001", 50));
		Click("DriftClub/CreateEvent/MyClubButton");
		Click("DriftClub/MyClub/EventResults");
		EngineLoop.Run(0.2f);
		// Scores add up per player, Ann's 40 plus 50 making 90, and sort highest first; the result
		// rows have no select box.
		Assert.Equal(new[] { "1 Ann 90", "2 Racer 70" }, Rows("MyClub"));
		Assert.False(Active("MyClub/List/Row1/Select"));
	}

	[Fact]
	public void AReportIsPostedWithItsTypeAndFields()
	{
		OtherClub("2001", "Ann", 300, "Crew", true);
		Join(Social.localUser.id, Me(), "Crew", "Racer");
		Host.Boot();
		EngineLoop.Run(0.5f);

		// The content carries a newline and must reach the server unchanged.
		ChatManager.Instance.DoReport("2001", "Ann\nbad words");
		EngineLoop.Run(0.2f);

		Dictionary<string, string> report = Assert.Single(GameServer.UserReports);
		Assert.Equal(((int)ReportType.Chat).ToString(), report["type"]);
		Assert.Equal(ConfigFile.UserId, report["userID"]);
		Assert.Equal("2001", report["targetUserID"]);
		Assert.Equal(DriftClubManager.instance.joinedClub.club_info.ID.ToString(), report["clubID"]);
		Assert.Equal("Ann\nbad words", report["chatContent"]);
		// A chat report carries the club's ID but no event ID, and no progress dialog is left up
		// afterwards.
		Assert.False(report.ContainsKey("eventID"));
		Assert.Equal("Thank you, your report about Ann was sent.", Dialog("ReportPlayer"));
		Assert.Null(GameObject.Find("Messages/ReportingPlayer"));
	}

	[Fact]
	public void AMemberPlayingInARoomShowsOnlineAndPlayJoinsIt()
	{
		OwnClub("Crew", true);
		Join("2001", Other("2001", "Ann", 300), "Crew", "Ann");
		var room = new ExitGames.Client.Photon.Hashtable();
		room["version"] = NetworkLobby.version;
		PhotonCloud.CreateRoom("Ann's game", 4, room, "Ann");
		// The page follows its members on the chat: Ann's state and room name reach the player.
		OpenClubs();
		// Ann's status is set through a chat client of her own, after the page is open and
		// following its members.
		new ChatTests.OtherPlayer("2001", "Ann").client.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Playing, "Ann's game");
		EngineLoop.Run(1.5f);
		Assert.True(Active("MyClub/List/Row1/Online") && Active("MyClub/List/Row1/Play"));
		// Play asks for a session token and joins Ann's room.
		Click("DriftClub/MyClub/List/Row1/Play");
		EngineLoop.Run(2f);
		Assert.Equal("Ann's game", PhotonNetwork.room.name);
		Assert.Equal("Club", NetworkLobby.guiState);
		// The session token that Play asked for is stored on the local player as 32 lowercase hex
		// digits.
		Assert.Matches("^[0-9a-f]{32}$", (string)PhotonNetwork.player.customProperties["SessionToken"]);
	}

	// The rules the jobs rest on.

	[Fact]
	public void TheSearchTextFiltersTheClubsAndAWrongPinIsRefused()
	{
		OtherClub("2001", "Ann", 100, "Slow", true);
		OtherClub("2002", "Bob", 500, "Fast", false);
		DriftClubManager clubs = OpenClubs();

		// The search ignores case: "fa" finds Fast.
		Assert.True(Host.Execute("type DriftClub/JoinClub/Search fa"));
		Click("DriftClub/JoinClub/SearchButton");
		EngineLoop.Run(0.2f);
		Assert.Equal(new[] { "1 Fast 500" }, Rows("JoinClub"));
		Assert.True(Active("JoinClub/ResetButton"));
		// Another text brings the search back.
		Assert.True(Host.Execute("type DriftClub/JoinClub/Search sl"));
		// Editing the text after a search swaps the Reset button back to Search.
		Assert.True(Active("JoinClub/SearchButton"));
		Click("DriftClub/JoinClub/SearchButton");
		EngineLoop.Run(0.2f);
		Assert.Equal(new[] { "1 Slow 100" }, Rows("JoinClub"));
		Assert.True(Host.Execute("type DriftClub/JoinClub/Search fa"));
		Click("DriftClub/JoinClub/SearchButton");
		EngineLoop.Run(0.2f);

		Click("DriftClub/JoinClub/List/Row1/Join");
		// A PIN of 0000 is refused with a dialog, the player stays without a club and the join
		// list stays up.
		Assert.True(Host.Execute("type Messages/EnterPassword/Input 0000"));
		Click("Messages/EnterPassword/OK");
		EngineLoop.Run(0.5f);
		Assert.Equal("Wrong password", Dialog("WrongPassword"));
		Assert.Null(clubs.joinedClub);
		Assert.True(Active("JoinClub"));

		Click("Messages/WrongPassword/OK");
		Click("DriftClub/JoinClub/ResetButton");
		EngineLoop.Run(0.2f);
		// Reset brings back every club, ranked by points again.
		Assert.Equal(new[] { "1 Fast 500", "2 Slow 100" }, Rows("JoinClub"));
	}

	[Fact]
	public void AKickThatFindsNobodyShowsTheServersError()
	{
		string bob = Other("2002", "Bob", 100);
		OwnClub("Crew", true);
		Join("2002", bob, "Crew", "Bob");
		OpenClubs();

		// Bob leaves while the owner ticks him.
		Click("DriftClub/MyClub/Settings");
		Click("DriftClub/MyClub/List/Row1/Select");
		// Bob leaves on the server after being ticked, so the kick targets nobody who is still a
		// member.
		Post("inapp/club_leave.jsp", "userID", "2002", "accessToken", bob);
		Click("DriftClub/MyClub/Kick");
		Click("Messages/KickPlayerFromClub/OK");
		EngineLoop.Run(0.5f);
		Assert.Equal("None of them is a member of Crew.", Dialog("ClubKickError"));
		// After the error, refreshing is allowed again and the list no longer shows Bob.
		Assert.False(MyClub.instance.stopRefresh);
		Assert.Equal(new[] { MyRow(1) }, Rows("MyClub"));
	}

	// A club info refresh (as the poll for changes starts one) comes while a join is on its way: the
	// join still reads its own reply.
	[Fact]
	public void ARefreshDuringAJoinLeavesTheJoinItsOwnReply()
	{
		OtherClub("2002", "Bob", 500, "Fast", false);
		DriftClubManager clubs = OpenClubs();
		Click("DriftClub/JoinClub/List/Row1/Join");
		Assert.True(Host.Execute("type Messages/EnterPassword/Input 0000"));
		// OK is sent straight to the dialog rather than through the host, so no engine time passes
		// before the refresh starts and both replies are pending together.
		Object.FindObjectsOfType<Transform>().First(t => t.name == "Messages/EnterPassword").Find("OK").SendMessage("OnClick");
		clubs.Refresh();
		EngineLoop.Run(0.5f);
		Assert.Equal("Wrong password", Dialog("WrongPassword"));
		Assert.Null(clubs.joinedClub);
	}

	// The server can't be reached: a kick, a lock, a leave and a join each close their progress screen.
	[Fact]
	public void ClubRequestsThatCannotReachTheServerCloseTheirProgress()
	{
		OwnClub("Crew", true);
		Join("2002", Other("2002", "Bob", 100), "Crew", "Bob");
		OtherClub("2001", "Ann", 300, "Dunes", true);
		DriftClubManager clubs = OpenClubs();
		string server = ConfigFile.InAppVerificationServer;
		// Port 0 lets the system pick a free port; stopping the listener leaves a local address
		// that refuses connections.
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		string unreachable = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/inapp/";
		closed.Stop();
		try
		{
			ConfigFile.InAppVerificationServer = unreachable;
			Click("DriftClub/MyClub/Settings");
			Click("DriftClub/MyClub/List/Row1/Select");
			Click("DriftClub/MyClub/Kick");
			Click("Messages/KickPlayerFromClub/OK");
			// Each failed request must leave no progress dialog up, and the failed kick must also
			// let refreshing resume.
			Assert.False(LobbyTests.Dialog("KickingPlayer"));
			Assert.False(MyClub.instance.stopRefresh);

			Click("DriftClub/MyClub/Lock");
			Assert.False(LobbyTests.Dialog("ChangingClubState"));
			Click("Messages/ToggleLockClubError/OK");

			Click("DriftClub/MyClub/Leave");
			Assert.False(LobbyTests.Dialog("LeavingClub"));
			// The failed leave keeps the player in Crew.
			Assert.Equal("Crew", clubs.joinedClub.club_info.name);

			// With the real server back the leave goes through, and then a join is tried against
			// the unreachable address.
			ConfigFile.InAppVerificationServer = server;
			Click("DriftClub/MyClub/Leave");
			EngineLoop.Run(1.5f);
			ConfigFile.InAppVerificationServer = unreachable;
			Click("DriftClub/JoinClub/List/Row1/Join");
			Assert.False(LobbyTests.Dialog("JoiningClub"));
			Assert.Null(clubs.joinedClub);
		}
		finally
		{
			// The address is static and later tests use it, so it is restored even when an
			// assertion fails.
			ConfigFile.InAppVerificationServer = server;
		}
	}

	[Fact]
	public void AMemberCannotLockTheClubAndIsToldWhenKicked()
	{
		OtherClub("2001", "Ann", 300, "Crew", true);
		string ann = Other("2001", "Ann", 300);
		Join(Social.localUser.id, Me(), "Crew", "Racer");
		DriftClubManager clubs = OpenClubs();
		// The event is the owner's to start.
		Assert.True(Active("MyClub"));
		// Members get no Event button.
		Assert.False(Active("MyClub/Event"));

		Click("DriftClub/MyClub/Lock");
		EngineLoop.Run(0.5f);
		// The server refuses a member's lock, so the club stays public.
		Assert.Equal("Only the owner of Crew can lock it.", Dialog("ToggleLockClubError"));
		Assert.True(clubs.joinedClub.club_info.isPublic);
		Click("Messages/ToggleLockClubError/OK");

		// Ann, as the owner, kicks the player by posting a JSON array of member ids; the game
		// learns of it only at its next poll, 11 seconds later.
		Post("inapp/club_kick.jsp", "userID", "2001", "accessToken", ann, "memberIDs", "[\"" + ConfigFile.UserId + "\"]");
		EngineLoop.Run(11f);
		Assert.Equal("You were removed from the club Crew.", Dialog("GetClubInfo"));
		Assert.Null(clubs.joinedClub);
		Assert.True(Active("JoinClub"));
	}

	[Fact]
	public void APaidTierUpgradesTheEventAndLowerTiersAreNotForSale()
	{
		OwnClub("Crew", true);
		DriftClubManager clubs = OpenClubs();
		Click("DriftClub/MyClub/Event");
		Click("DriftClub/CreateEvent/Free");
		Click("DriftClub/CreateEvent/Buy");
		EngineLoop.Run(1.5f);

		GoogleIAB.SetPaidForTest(InAppProducts.goldEventInApp);
		Click("DriftClub/MyClub/Event");
		Click("DriftClub/CreateEvent/Gold");
		Click("DriftClub/CreateEvent/Buy");
		EngineLoop.Run(1.5f);
		Assert.Equal(DriftClubEventType.Gold, clubs.joinedClub.club_event.type);
		// The gold purchase flag is cleared once the upgrade is done.
		Assert.False(DriftClubManager.boughtEventGold);

		Click("DriftClub/MyClub/Event");
		Assert.True(Active("CreateEvent/PlatinumReward"));
		Assert.True(Active("CreateEvent/Buy"));
		Click("DriftClub/CreateEvent/Premium");
		// Once the event is gold, choosing Premium hides Buy.
		Assert.False(Active("CreateEvent/Buy"));
	}
}
