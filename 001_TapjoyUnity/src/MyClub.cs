using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The joined club's page: its name, title and description, and its members ranked by XP, each
/// with the online room it plays in (from the chat states and the room list). The page also shows
/// the club settings or the event results, which change what the member rows offer.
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

	// Held while a kick is on its way, so the list is not redrawn under the player.
	public bool stopRefresh;
	public bool showClubSettings;
	public bool showEventResults;

	List<DriftClubMember> members = new List<DriftClubMember>();

	void OnEnable()
	{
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
		}
		else
		{
			clubName.text = club.club_info.name;
			clubTitle.text = club.club_info.title;
			clubDescription.text = club.club_info.description;
			members = new List<DriftClubMember>(club.members);
			members.Sort((a, b) => b.xp.CompareTo(a.xp));
			foreach (DriftClubMember member in members)
				FindRoom(member);
		}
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
		if (!ChatManager.Instance.playingOnline.TryGetValue(member.profileID, out status) || status.status != ExitGames.Client.Photon.Chat.ChatUserStatus.Playing)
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
	/// Redraws the member rows.
	/// </summary>
	public void ReloadLeaderboard()
	{
		if (betterList != null)
			betterList.DoFilling(members.Count);
	}

	// From the list: the rows show the members from the first visible one.
	void UpdateItems(int index)
	{
		MemberItem[] items = betterList.GetComponentsInChildren<MemberItem>();
		for (int i = 0; i < items.Length; i++)
		{
			int realIndex = index + i - 1;
			if (realIndex >= 0 && realIndex < members.Count)
				items[i].Setup(members[realIndex], realIndex);
			else
				items[i].Setup(null, -1);
		}
	}
}
