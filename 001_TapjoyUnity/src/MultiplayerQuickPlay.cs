/*
 * Finds an online race for the player, or makes one. OnClick checks the network and sign-in, then
 * asks for a session token. TakeTheToken gets the reply and starts the QuickPlay coroutine.
 * QuickPlay connects to Photon and waits for the lobby. It then joins the first suitable listed
 * room directly, or asks Photon for a random room with a filter that changes as connectionTryCount
 * grows. The Photon failure callbacks put the failed room on a shared ignore list and restart
 * QuickPlay until they reach their own retry limits. A random-join failure at or past
 * NetworkLobby.FindMatchRangRetryCount starts CreateRoom instead. Each callback acts only while
 * NetworkLobby.guiState equals "MultiplayerQuickPlay".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MultiplayerQuickPlay : MonoBehaviour {
	
	Manager m;
	GuiManager gui;
	
	bool pressed;
	
	/// <summary>
	/// Holds the last room that a direct join tried. The failure handlers pass it to
	/// addToIgnoreList even when the failing attempt was a random join.
	/// </summary>
	string quickRoomName;
	
	/// <summary>
	/// OnJoinedRoom sets this, and the direct-join wait loop in QuickPlay polls it. QuickPlay
	/// clears it at the start of each attempt.
	/// </summary>
	bool quickRoomJoined = false;
	/// <summary>
	/// Counts QuickPlay runs since the last token reply; TakeTheToken resets it. It picks the
	/// filter tier and decides whether each failure handler retries or stops.
	/// </summary>
	int connectionTryCount=0;
	
	/// <summary>
	/// Kept from TakeTheToken so each QuickPlay run can copy the token and its flags into the
	/// player's custom properties.
	/// </summary>
	TokenReply tokenReply;
	
	void  Start () {
	}
	/// <summary>
	/// The checks run in order: connectivity, then sign-in (skipped while
	/// ConfigFile.IOSUnderReview), then the ad, then the token request. The reply is routed by the
	/// string "TakeTheToken", so that method's name must stay in step with it.
	/// </summary>
	public void OnClick(){
		if (!NetworkChecker.CheckInternetConnection ()) {
			GuiManager.ShowDriftOnlineIsNotAvailableForOffline(string.Empty);
			return;
		}
		if(!Social.localUser.authenticated && !ConfigFile.IOSUnderReview){
			NetworkChecker.Instance.AskSignIn();
			return;
		}
		AdManager.ShowPlayGameAd ();
	GuiManager.ClearGui ();
		InAppRecieptManager.GiveMeToken (this.gameObject, "TakeTheToken", string.Empty);
		// Every Photon callback in this class compares against this value, so it must be set
		// before any of them can fire.
		NetworkLobby.guiState ="MultiplayerQuickPlay";
	}
	
	/// <summary>
	/// A reply error is ignored when ConfigFile.underDebugging is set. The count goes back to 0 so
	/// the next run becomes try 1, which uses the hasClub filter. Stopping the coroutine by name
	/// first keeps only one QuickPlay running.
	/// </summary>
	public void TakeTheToken(TokenReply tokenReply) {
		this.tokenReply = tokenReply;
		if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging) {
			Debug.Log("TakeTheToken : " + tokenReply.Token);
			connectionTryCount = 0;
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else {
			GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
		}
	}

	/// <summary>
	/// QuickPlay sets this. OnConnectionFail and OnFailedToConnectToPhoton do nothing until it is
	/// true.
	/// </summary>
	private bool tryingQuickPlay = false;  

	/// <summary>
	/// One matchmaking attempt. The failure callbacks restart it, and each restart raises
	/// connectionTryCount.
	/// </summary>
	public IEnumerator QuickPlay() {
		// An offline version stops the run here, before the count changes.
		if (NetworkLobby.version == -1) {
			GuiManager.ShowDriftClubIsNotAvailableInOffline ();
			yield break;
		}
		quickRoomJoined=false;
		tryingQuickPlay = true;
		connectionTryCount++;
		
		// Retries wait one second before reconnecting. The first run (count 1) starts at once.
		if(connectionTryCount>1)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		ProgressLoadingMultiLevel.loadLevel("EmptyScene");


		// Leaves any current room first, so the following connect and join start outside a room.
		if(PhotonNetwork.inRoom){ 
			PhotonNetwork.LeaveRoom();
		}
		while (NetworkLobby.FindingBestRegion)
			yield return null;
		
		NetworkLobby.Connect ();
		// Polls once a second with no time limit.
		while(!PhotonNetwork.connected)
			yield return new WaitForSeconds(1.0f);
		
		// If the connection drops before the lobby is reached, the run shows an error and ends
		// without retrying.
		while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
		{
			if(!PhotonNetwork.connected)
			{
				GuiManager.DestroyLastProgress();
				GuiManager.ShowProblemInConnectingServer();
				yield break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		
		GuiManager.DestroyLastProgress();
		// The fallback name is "guest" plus a number from 0 to 998, because the integer
		// Random.Range excludes its upper bound.
		string name = PlayerPrefsWrapper.GetString ("playerName","guest"+UnityEngine.Random.Range(0,999));
		
		PhotonNetwork.playerName = name;
		PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
		
  
		
		PlayerPrefsWrapper.SetInt("gameTime",420);
	     bool join=false;
		
		
		// Iterates a snapshot array, so changes to LanRooms during the loop don't affect it. The
		// loop skips ignored, blocked, other-version, "Free" and password rooms.
		NetworkLobby.Room[] _rooms = NetworkLobby.Instance.LanRooms.ToArray();
		List<NetworkLobby.Room> rooms = new List<NetworkLobby.Room>();
		foreach (NetworkLobby.Room r in _rooms) {
			if(NetworkLobby.Instance.IgnoreRooms.Contains(r.Name))continue;
			if(r.SessionIsBlocked)continue;
			if(r.Version != NetworkLobby.version)continue;
			if(r.RoomType=="Free")continue;
			if(!String.IsNullOrEmpty(r.Password))continue;
			// A room counts as full when its player count has reached its maximum.
			bool isFull = r.PlayersCount >= r.MaxPlayers;
			if(r.GameIsPlaying && !isFull)
				rooms.Add(r);
		}
		
		if(rooms.Count>0)
		{		
			// Takes the first match in list order, and records it so a failure can add it to the
			// ignore list.
			var roomName = quickRoomName = rooms[0].Name; 

			var sessionTockenTable = new ExitGames.Client.Photon.Hashtable();
			// These properties are set before JoinRoom so they are already in place when the join
			// is sent.
			PhotonNetwork.player.customProperties["SessionToken"] = tokenReply.Token;
			PhotonNetwork.player.customProperties["SessionVip"] = tokenReply.Vip;
			PhotonNetwork.player.customProperties["SessionSandKing"] = tokenReply.SandKing;
			PhotonNetwork.player.customProperties["SessionBeast"] =tokenReply.Beast;
			PhotonNetwork.player.customProperties["SessionClubCar"] = tokenReply.ClubCar;
			
			PhotonNetwork.player.customProperties["CarID"] = CarInformations.GetSelectedCarID();
			PhotonNetwork.player.customProperties["platform"] = NetworkLobby.DevicePlatform;
			
			
			NetworkLobby.Instance.state = "DoConnect";
			PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
			PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
			PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
			if(DriftClubManager.instance!=null && DriftClubManager.instance.joinedClub!=null)
			{
				PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
			}

			PhotonNetwork.JoinRoom(roomName);
			// The count goes up before each one-second wait and is checked after it. The check
			// first passes on count 11, so the join gives up after about 11 seconds. It then
			// disconnects and calls OnPhotonJoinRoomFailed itself, which ignores the room and
			// restarts QuickPlay while the count is below 4.
			var count=0;
			while(!quickRoomJoined)
			{
				count++;
				yield return new WaitForSeconds(1.0f);
				if(count>10){
					PhotonNetwork.Disconnect();
					OnPhotonJoinRoomFailed();
					yield break;
				}
			}
			join=true;
	
		}
	 
		if(!join)
		{
			// Random-join filter: running, unblocked, same-version, not full, without a password,
			// and with an empty RoomType.
			var customFilter = new ExitGames.Client.Photon.Hashtable();
			customFilter["sessionIsBlocked"] = false;
			customFilter["gameIsPlaying"] = true;
			customFilter["version"]=NetworkLobby.version;
			customFilter["RoomType"]= string.Empty;
			customFilter["Full"] =false;
			customFilter["room_password"] = string.Empty;
			
			float power = GameData.Current.rank;
			// Tiers by try: 1 adds hasClub, 2 to 4 add a rank bucket, and 5 on adds no extra key.
			// For example, rank 250 with Range1 100 gives rank1 = 2, because the cast truncates
			// 2.5.
			if(connectionTryCount==1)
			{
				customFilter["hasClub"]=true;
				Debug.Log("try join hasClub");
			}
			else if(connectionTryCount==2)
			{
				customFilter["rank1"] = (int)(power / (float)NetworkLobby.Range1);
				Debug.Log("try join rank1");
			}
			else if(connectionTryCount==3)
			{
				customFilter["rank2"] = (int)(power / (float)NetworkLobby.Range2);
				Debug.Log("try join rank2");
			}
			else if(connectionTryCount==4)
			{
				customFilter["rank3"] = (int)(power / (float)NetworkLobby.Range3);
				Debug.Log("try join rank3");
			}
			else
				Debug.Log("try join any");

			
			PhotonNetwork.player.customProperties["SessionToken"] = tokenReply.Token;
			PhotonNetwork.player.customProperties["SessionVip"] = tokenReply.Vip;
			PhotonNetwork.player.customProperties["SessionSandKing"] =tokenReply.SandKing;
			PhotonNetwork.player.customProperties["SessionBeast"] = tokenReply.Beast;
			PhotonNetwork.player.customProperties["SessionClubCar"] = tokenReply.ClubCar;
			PhotonNetwork.player.customProperties["CarID"] = CarInformations.GetSelectedCarID();
			PhotonNetwork.player.customProperties["platform"] =  NetworkLobby.DevicePlatform;
			PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
			PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
			PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
			if(DriftClubManager.instance!=null && DriftClubManager.instance.joinedClub!=null)
			{
				PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
			}
			// Asks for a room expecting 6 players, filling rooms in FillRoom order. A failure
			// arrives in OnPhotonRandomJoinFailed.
			PhotonNetwork.JoinRandomRoom(customFilter, 6, MatchmakingMode.FillRoom, PhotonNetwork.lobby, null, null);
			
		}
	}
	
	/// <summary>
	/// Fallback when no room was found. It connects the same way QuickPlay does, creates a room on
	/// a random track, waits until joined with no time limit, and then loads that track at the
	/// current PhotonNetwork.time.
	/// </summary>
	IEnumerator CreateRoom()
	{
		ProgressLoadingMultiLevel.loadLevel("EmptyScene");
		
		if(PhotonNetwork.inRoom)
   			 PhotonNetwork.LeaveRoom();
  		
		while (NetworkLobby.FindingBestRegion)
			yield return null;
		
		NetworkLobby.Connect ();
		while(!PhotonNetwork.connected)
			yield return new WaitForSeconds(1.0f);
		
		while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
		{
			if(!PhotonNetwork.connected)
			{	
				GuiManager.DestroyLastProgress();
				GuiManager.ShowProblemInConnectingServer();
				yield break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		
		GuiManager.DestroyLastProgress();
		
		
		string gameTrack = TrackListData.GetRandom();

     	PlayerPrefsWrapper.SetString("RoomType",string.Empty);
     	yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(gameTrack));
			
		while(PhotonNetwork.connectionStateDetailed != ClientState.Joined)
			yield return new WaitForSeconds(0.2f);
		   
        NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(gameTrack,1,(float)PhotonNetwork.time));
	}

	
	/// <summary>
	/// Returns early when this client is the master client, such as in a room it created. So
	/// quickRoomJoined is set only for rooms joined as a guest, and CreateRoom tracks its own join
	/// by polling the state.
	/// </summary>
	public void OnJoinedRoom(){
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
		if(PhotonNetwork.isMasterClient)
			return;
     	quickRoomJoined=true;
	    PhotonNetwork.SetLevelPrefix(0);
		
		 
		// A missing gameStarted entry is filled with false in the local copy, so the bool cast
		// below cannot meet a missing key.
		if(!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
         	PhotonNetwork.masterClient.customProperties["gameStarted"]=false;
		
		// A started game loads the room's gameTrack right away. Otherwise the Manager found in the
		// scene drops its commands after the current scene.
		if((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
		{
			PhotonNetwork.player.customProperties["gameStarted"]=true;
			string lvl = (string)PhotonNetwork.room.customProperties["gameTrack"];
	     	NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel (lvl,1,(float)PhotonNetwork.time));
		}
		else
		{
			m=FindObjectOfType( typeof( Manager)) as  Manager;
			if (m)
			m.RemoveAllCommandsAfterScene (Application.loadedLevelName);
		}
		
	}
	/// <summary>
	/// Retries only on the first try; later tries stop matchmaking.
	/// </summary>
	void OnPhotonCreateRoomFailed()
    {
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
        GuiManager.ClearGui();
		if(connectionTryCount<2)
		{
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else
		{
			stopQuickPlay ();
		}
	}
	
	/// <summary>
	/// Skips duplicates. The list lives on NetworkLobby.Instance and nothing here clears it, so an
	/// ignored room stays skipped for later quick plays.
	/// </summary>
	void addToIgnoreList(string roomName)
	{
		if(!NetworkLobby.Instance.IgnoreRooms.Contains(roomName))
			NetworkLobby.Instance.IgnoreRooms.Add(roomName);
	}
	/// <summary>
	/// Tries 1 to 3 retry, and a failure on try 4 stops matchmaking.
	/// </summary>
	void OnPhotonJoinRoomFailed()
    {
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
        GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<4)
		{
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else
		{
			stopQuickPlay ();
		}
	}

	/// <summary>
	/// Acts only once QuickPlay has started, and retries only on the first try.
	/// </summary>
	void OnConnectionFail() {
		if (!tryingQuickPlay)  return;
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
		GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2) {
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else {
			stopQuickPlay ();
		}
	}
	
	void OnFailedToConnectToPhoton() {
		if (!tryingQuickPlay)  return;
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
		GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2) {
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else {
			stopQuickPlay ();
		}
	}
	
	void OnCustomAuthenticationFailed() {
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
		GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2) {
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}
		else {
			stopQuickPlay ();
		}
	}
	/// <summary>
	/// For example, with FindMatchRangRetryCount 5, tries 1 to 4 each retry with the next filter
	/// tier, and a failure on try 5 starts CreateRoom.
	/// </summary>
	void OnPhotonRandomJoinFailed(){
		if (NetworkLobby.guiState != "MultiplayerQuickPlay")
			return;
		if(connectionTryCount >= NetworkLobby.FindMatchRangRetryCount)
		{
			GuiManager.ClearGui();
			StartCoroutine("CreateRoom");
		}
		else
		{
			addToIgnoreList(quickRoomName);
			if(connectionTryCount<NetworkLobby.FindMatchRangRetryCount)
			{
				StopCoroutine("QuickPlay");
				StartCoroutine("QuickPlay");
			}
			else
			{
				stopQuickPlay();
			}	
		}
	}
	/// <summary>
	/// Stops both coroutines by name and calls ProgressLoadingMultiLevel.DoDestroy. It does not
	/// reset connectionTryCount; only a new token reply does that.
	/// </summary>
	void stopQuickPlay()
	{
		Debug.LogError("stopQuickPlay");
		StopCoroutine("QuickPlay");
		StopCoroutine("CreateRoom");
		ProgressLoadingMultiLevel.DoDestroy();
	}
	
}
