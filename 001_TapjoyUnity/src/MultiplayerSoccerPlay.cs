/*
 * Finds or creates an online soccer match. OnClick checks the network, sign-in and soccer-arena
 * ownership. A player without the arena is sent to a purchase, and the BuyArena callback then
 * continues the flow. Load asks for a session token tagged "SoccerDrift", and TakeTheToken starts
 * the QuickPlay coroutine. QuickPlay connects to Photon, joins a listed soccer room directly or a
 * random one with a "Soccer" RoomType filter that changes with each try, and otherwise CreateRoom
 * makes a room on the SoccerDrift track. The failure callbacks keep a shared ignore list and retry
 * limits. Each acts only while NetworkLobby.guiState equals "MultiplayerSoccerPlay".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MultiplayerSoccerPlay : MonoBehaviour {
	
	Manager m;
	GuiManager gui;
	
	bool pressed;
	
	/// <summary>
	/// The last room a direct join tried. Every failure handler adds it to the ignore list, even
	/// when the failure came from a random join.
	/// </summary>
	string quickRoomName;
	
	/// <summary>
	/// Written by OnJoinedRoom and polled by the direct-join loop. It is cleared at the start of
	/// each QuickPlay run.
	/// </summary>
	bool quickRoomJoined = false;
	/// <summary>
	/// Counts QuickPlay runs since the last token reply. It chooses the filter tier and the
	/// retry-or-stop decision in the failure handlers.
	/// </summary>
	int connectionTryCount=0;
	
	TokenReply tokenReply;
	
	void  Start () {
	}
	/// <summary>
	/// The ad is shown before the ownership check, so it also appears when the player is sent to
	/// buy the arena.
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

		if (!ToggleUnlockButton.SoccerArena) {
			// Removing the handler before adding it keeps exactly one subscription, however many
			// times the button is clicked before a purchase.
			BuyArena.OnBuyArenaCallback -= OnBuyArena;
			BuyArena.OnBuyArenaCallback += OnBuyArena;
			GuiManager.ShowYouDontHaveSoccerArena();
			return;
		}

		Load ();

		
	}
	
	/// <summary>
	/// Shared by a click from an owner and by a successful purchase. guiState is set here, and
	/// every Photon callback below checks it.
	/// </summary>
	void Load ()
	{
		GuiManager.ClearGui ();
		InAppRecieptManager.GiveMeToken (this.gameObject, "TakeTheToken", "SoccerDrift");
		NetworkLobby.guiState = "MultiplayerSoccerPlay";
	}
	/// <summary>
	/// On a failed purchase the handler stays subscribed, so a later successful purchase still
	/// continues into Load.
	/// </summary>
	void OnBuyArena() {
		if (!ToggleUnlockButton.SoccerArena) {
			Debug.LogError("OnBuy Arena Callback but soccer is not bought, purchase failed");
			return;
		}
		BuyArena.OnBuyArenaCallback -= OnBuyArena;
		Debug.Log("OnBuyArena Soccer Callback");
		Load ();
	}
	
	/// <summary>
	/// An error in the reply is ignored under ConfigFile.underDebugging. The count is reset so the
	/// first run uses the hasClub tier. Stopping by name before starting keeps a single QuickPlay
	/// coroutine.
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
	/// Gates OnConnectionFail and OnFailedToConnectToPhoton, so they wait until QuickPlay has
	/// begun.
	/// </summary>
	private bool tryingQuickPlay = false;  

	public IEnumerator QuickPlay() {
		if (NetworkLobby.version == -1) {
			GuiManager.ShowDriftClubIsNotAvailableInOffline ();
			yield break;
		}
		quickRoomJoined=false;
		tryingQuickPlay = true;
		connectionTryCount++;
		
		// Only repeat runs pause for one second; the first run (count 1) connects at once.
		if(connectionTryCount>1)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		ProgressLoadingMultiLevel.loadLevel("EmptyScene");


		// Leaving an existing room first keeps the following join from overlapping it.
		if(PhotonNetwork.inRoom){ 
			PhotonNetwork.LeaveRoom();
		}
		while (NetworkLobby.FindingBestRegion)
			yield return null;
		
		NetworkLobby.Connect ();
		// One-second polling with no limit; a connection that never comes keeps this waiting.
		while(!PhotonNetwork.connected)
			yield return new WaitForSeconds(1.0f);
		
		// A connection lost while heading for the lobby shows an error and ends this run. No retry
		// is scheduled.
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
		// With no saved name, this becomes "guest" plus 0 to 998, since the integer Random.Range
		// excludes 999.
		string name = PlayerPrefsWrapper.GetString ("playerName","guest"+UnityEngine.Random.Range(0,999));
		
		PhotonNetwork.playerName = name;
		PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
		
  
		
		PlayerPrefsWrapper.SetInt("gameTime",420);
	     bool join=false;
		
		
		// ToArray takes a snapshot for the filter loop. Only rooms of type "Soccer" pass here.
		NetworkLobby.Room[] _rooms = NetworkLobby.Instance.LanRooms.ToArray();
		List<NetworkLobby.Room> rooms = new List<NetworkLobby.Room>();
		foreach (NetworkLobby.Room r in _rooms) {
			if(NetworkLobby.Instance.IgnoreRooms.Contains(r.Name))continue;
			if(r.SessionIsBlocked)continue;
			if(r.Version != NetworkLobby.version)continue;
			if(r.RoomType!="Soccer")continue;
			if(!String.IsNullOrEmpty(r.Password))continue;
			bool isFull = r.PlayersCount >= r.MaxPlayers;
			// Direct joins need a running, non-full, same-version soccer room with no password.
			if(r.GameIsPlaying && !isFull)
				rooms.Add(r);
		}
		
		if(rooms.Count>0)
		{		
			// The first room that passes is used, and its name is kept for the ignore list in case
			// the join fails.
			var roomName = quickRoomName = rooms[0].Name; 

			var sessionTockenTable = new ExitGames.Client.Photon.Hashtable();
			// The token and flags are written before JoinRoom, so they are set by the time the
			// join request goes out.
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
			// The check runs after each one-second wait and first passes when count reaches 11,
			// about 11 seconds in. The loop then disconnects and calls OnPhotonJoinRoomFailed
			// directly, which retries while the count is below 4.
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
			var customFilter = new ExitGames.Client.Photon.Hashtable();
			customFilter["sessionIsBlocked"] = false;
			customFilter["gameIsPlaying"] = true;
			customFilter["version"]=NetworkLobby.version;
			// Unlike the direct-join loop, here the room type is part of the server-side filter,
			// with the other keys requiring a running, open, same-version room.
			customFilter["RoomType"]="Soccer";
			customFilter["Full"] =false;
			customFilter["room_password"] = string.Empty;
			
			float power = GameData.Current.rank;
			// Try 1 asks for hasClub, tries 2 to 4 ask for a rank bucket, and later tries drop
			// both. For example, rank 90 with Range2 40 gives rank2 = 2, since 2.25 is truncated.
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
			// A random join expecting 6 players, in FillRoom mode. A failure is handled by
			// OnPhotonRandomJoinFailed.
			PhotonNetwork.JoinRandomRoom(customFilter, 6, MatchmakingMode.FillRoom, PhotonNetwork.lobby, null, null);
			
		}
	}
	
	/// <summary>
	/// Connects as QuickPlay does, then always creates on "SoccerDrift" instead of a random track.
	/// It waits with no limit until joined, then loads the track at PhotonNetwork.time.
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
		
		
		string gameTrack = "SoccerDrift";
     	PlayerPrefsWrapper.SetString("RoomType",string.Empty);
     	yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(gameTrack));
			
		while(PhotonNetwork.connectionStateDetailed != ClientState.Joined)
			yield return new WaitForSeconds(0.2f);
		   
        NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(gameTrack,1,(float)PhotonNetwork.time));
	}

	
	/// <summary>
	/// Ignored when this client is master, as in a room it created itself, so the direct-join wait
	/// is released only by joining as a guest.
	/// </summary>
	public void OnJoinedRoom(){
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
			return;
		if(PhotonNetwork.isMasterClient)
			return;
     	quickRoomJoined=true;
	    PhotonNetwork.SetLevelPrefix(0);
		
		 
		// The local masterClient properties get a false default, which keeps the cast below from
		// failing on a missing key.
		if(!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
         	PhotonNetwork.masterClient.customProperties["gameStarted"]=false;
		
		// A game already in progress loads the room's gameTrack immediately. Otherwise the scene's
		// Manager drops its commands after the current scene.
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
	/// Only the first try restarts QuickPlay; a room-creation failure on a later try stops
	/// matchmaking.
	/// </summary>
	void OnPhotonCreateRoomFailed()
    {
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
	/// Adds each name once. Because the list is on NetworkLobby.Instance and is not cleared here,
	/// its rooms stay excluded from later soccer and quick plays.
	/// </summary>
	void addToIgnoreList(string roomName)
	{
		if(!NetworkLobby.Instance.IgnoreRooms.Contains(roomName))
			NetworkLobby.Instance.IgnoreRooms.Add(roomName);
	}
	/// <summary>
	/// The retry limit is 4: tries 1 to 3 start another run, and try 4 stops.
	/// </summary>
	void OnPhotonJoinRoomFailed()
    {
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
	/// No effect before QuickPlay has run. After that, only try 1 leads to another attempt.
	/// </summary>
	void OnConnectionFail() {
		if (!tryingQuickPlay)  return;
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
	/// Unlike the two connection handlers, this one has no tryingQuickPlay gate, so it also acts
	/// before QuickPlay has started.
	/// </summary>
	void OnCustomAuthenticationFailed() {
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
	/// Once the count reaches FindMatchRangRetryCount, a new room is created. Below it, the room is
	/// ignored and QuickPlay runs again with the next filter tier.
	/// </summary>
	void OnPhotonRandomJoinFailed(){
		if (NetworkLobby.guiState != "MultiplayerSoccerPlay")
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
	/// Halts both coroutines by name and calls ProgressLoadingMultiLevel.DoDestroy. The count is
	/// left as it is until the next token reply resets it.
	/// </summary>
	void stopQuickPlay()
	{
		Debug.LogError("stopQuickPlay");
		StopCoroutine("QuickPlay");
		StopCoroutine("CreateRoom");
		ProgressLoadingMultiLevel.DoDestroy();
	}
	
}
