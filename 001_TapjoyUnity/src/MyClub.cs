using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The joined club's page: its name, title and description, and its members ranked by XP, each
/// with the online room it plays in (from the chat states and the room list). The page also shows
/// the club settings (the owner ticks members to kick) or the event results, which change what
/// the rows offer; its buttons kick, lock or unlock the club and leave it.
/// </summary>
public class MyClub : MonoBehaviour
{
	static MyClub _instance;
	public static MyClub instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(MyClub)) as MyClub;
			return _instance;
		}
	}

	public UILabel clubName;
	public UILabel clubTitle;
	public UILabel clubDescription;
	public BetterList betterList;
	// Opens the club's event page: the owner's, as the event is bought for the owned club.
	public GameObject eventButton;

	// Held while a kick is on its way, so the list is not redrawn under the player.
	public bool stopRefresh;
	public bool showClubSettings;
	public bool showEventResults;

	List<DriftClubMember> members = new List<DriftClubMember>();
	// The rows shown: the members, or the event's scores while showEventResults is set.
	List<DriftClubMember> rows = new List<DriftClubMember>();

	void OnEnable()
	{
		// The lobby's room list tells where the members play.
		NetworkLobby.Connect();
		Refresh();
		if (DriftClubManager.instance != null)
			DriftClubManager.instance.GetEventResult();
	}

	public void Refresh()
	{
		if (!gameObject.activeSelf || stopRefresh)
			return;
		DriftClubInfo club = DriftClubManager.instance != null ? DriftClubManager.instance.joinedClub : null;
		if (club == null)
		{
			members = new List<DriftClubMember>();
			// Left or kicked out: the screen goes back to the join list.
			if (DriftClubUIHandler.instance != null)
				DriftClubUIHandler.instance.Refresh();
		}
		else
		{
			clubName.text = club.club_info.name;
			clubTitle.text = club.club_info.title;
			clubDescription.text = club.club_info.description;
			eventButton.SetActive(club.club_info.ownerId == ConfigFile.UserId);
			members = new List<DriftClubMember>(club.members);
			members.Sort((a, b) => b.xp.CompareTo(a.xp));
			// The members are followed on the chat, so their states and rooms reach playingOnline.
			if (ChatManager.Instance != null && ChatManager.Instance.chatClient != null)
				ChatManager.Instance.chatClient.AddFriends(members.ConvertAll(m => ChatManager.ChatUserId(m.profileID)).ToArray());
		}
		FindRooms();
	}

	// Photon's message: the rooms the members play in are looked up again.
	void OnReceivedRoomListUpdate()
	{
		FindRooms();
	}

	/// <summary>Redraws the rows with the rooms the members play in now (a new room list or chat state).</summary>
	public void FindRooms()
	{
		if (!gameObject.activeSelf || stopRefresh)
			return;
		foreach (DriftClubMember member in members)
			FindRoom(member);
		ReloadLeaderboard();
	}

	// The room a member plays in: the chat tells its name, the room list the room.
	static void FindRoom(DriftClubMember member)
	{
		member.room = null;
		member.webRoom = null;
		if (ChatManager.Instance == null)
			return;
		MemberStatus status;
		if (!ChatManager.Instance.playingOnline.TryGetValue(ChatManager.ChatUserId(member.profileID), out status) || status.status != ExitGames.Client.Photon.Chat.ChatUserStatus.Playing)
			return;
		string roomName = status.message as string;
		if (NetworkLobby.UseWebRooms)
		{
			List<WebRoomInfo> webRooms = new List<WebRoomInfo>();
			NetworkLobby.getSortedRoomsList(ref webRooms);
			member.webRoom = webRooms.Find(r => r.GameId == roomName);
		}
		else
		{
			foreach (RoomInfo room in PhotonNetwork.GetRoomList())
				if (room.name == roomName)
					member.room = room;
		}
	}

	/// <summary>
	/// Redraws the rows: the members, or the event's scores as DriftClubManager last loaded them.
	/// </summary>
	public void ReloadLeaderboard()
	{
		rows = members;
		if (showEventResults)
		{
			rows = new List<DriftClubMember>();
			foreach (GetScorePlayer3 score in DriftClubManager.instance.eventResults)
			{
				DriftClubMember row = new DriftClubMember();
				row.profileID = score.guid;
				row.name = score.name;
				row.xp = score.score;
				rows.Add(row);
			}
		}
		if (betterList != null)
			betterList.DoFilling(rows.Count);
	}

	// From the list: the rows show the members from the first visible one.
	void UpdateItems(int index)
	{
		MemberItem[] items = betterList.GetComponentsInChildren<MemberItem>();
		for (int i = 0; i < items.Length; i++)
		{
			int realIndex = index + i - 1;
			if (realIndex >= 0 && realIndex < rows.Count)
				items[i].Setup(rows[realIndex], realIndex);
			else
				items[i].Setup(null, -1);
		}
	}

	// The page's buttons.
	void OnSettings()
	{
		showClubSettings = !showClubSettings;
		ReloadLeaderboard();
	}

	void OnEventResults()
	{
		showEventResults = !showEventResults;
		ReloadLeaderboard();
		if (showEventResults)
			DriftClubManager.instance.GetEventResult();
	}

	// Asks before kicking the ticked members; OK answers DoKick.
	void OnKick()
	{
		List<string> names = members.FindAll(m => m.selected && m.profileID != ConfigFile.UserId).ConvertAll(m => m.name);
		if (names.Count > 0)
			GuiManager.ShowKickPlayerFromClubConfirmation(gameObject, string.Join(", ", names.ToArray()));
	}

	// The rows stay as they are until the server has answered.
	void DoKick()
	{
		List<string> ids = members.FindAll(m => m.selected && m.profileID != ConfigFile.UserId).ConvertAll(m => m.profileID);
		stopRefresh = true;
		DriftClubManager.instance.ClubKick(ConfigFile.UserId, ids.ToArray());
	}

	void OnLock()
	{
		DriftClubManager.instance.ToggleLockClub();
	}

	void OnLeave()
	{
		DriftClubManager.instance.LeaveClub();
	}
}
