/*
 * Draws one row of a club member list. Setup binds a DriftClubMember, fills rank, name, xp, flag
 * and avatar, and picks which play, select and status controls show; a null member collapses the
 * row to zero height. Country and avatar arrive asynchronously: LoadMemberImageUrl asks the game
 * server for player info, then LoadMemberImage fetches the picture from the returned URL or a
 * Google profile lookup. Results and progress flags are cached on the member object, so a reused
 * row skips repeat downloads, and each callback touches the UI only while the row still shows that
 * member. Play leads through joinPlayerRoom and the token reply in TakeTheToken to joining the
 * member's Photon room.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class MemberItem : BetterListItem {

    public UILabelDynamic rank;
    public UILabel name;
    public UILabelDynamic points;
    public UITexture avatar;
    public UITextureDynamic flag;
    public UITextureDynamic statusOff;
    public UITextureDynamic statusON;
    public UITextureDynamic statusAway;
    public GameObject playButton;
    public GameObject kickButton;
    public UICheckbox select;
    
    /// <summary>
    /// Member currently shown, null for empty rows; the download coroutines compare against it by
    /// reference.
    /// </summary>
    DriftClubMember member;
    
    int memberIndex = -1;
    /// <summary>
    /// Static, so the first row's original avatar material becomes the placeholder that every row
    /// restores.
    /// </summary>
    static Material defaultAvatar = null;
    public string debugMemberId;

    /// <summary>
    /// Blocks a second token request while one is pending; TakeTheToken clears it.
    /// </summary>
    bool tokenRequested = false;

    protected override void Awake(){
        base.Awake();

        if(defaultAvatar == null)
        {
            defaultAvatar = avatar.material;
        }
        flag.defaultFile= "flags/flag_" + ConfigFile.defaultFlag;
    }

    /// <summary>
    /// A download that started but has not finished has its downloading flag cleared, so a later
    /// Setup for this member starts a new one.
    /// </summary>
    void OnDisable(){
        if(member != null){
            if(member.imageDownloading){
                if(member.imageDownloaded == false){
                    member.imageDownloading = false;
                }
            }
        }
    }
    void OnDestroy()
    {
        if(member != null){
            if(member.imageDownloading){
                if(member.imageDownloaded == false){
                    member.imageDownloading = false;
                }
            }
        }
    }
    /// <summary>
    /// Status comes from the club manager and is 0 without one. Values 2 or 6 show the on icon, 0
    /// the off icon and 3 the away icon; any other value hides all three.
    /// </summary>
    public void UpdateStatus(){
        if(member == null){
            statusON.gameObject.SetActive(false);
            statusOff.gameObject.SetActive(false);
            statusAway.gameObject.SetActive(false);
        }else{

            int status = 0;
            if(DriftClubManager.instance != null){
                status = DriftClubManager.instance.GetUserStatus(member.profileID);
            }

            statusON.gameObject.SetActive(status == 2 || status == 6);
            statusOff.gameObject.SetActive(status == 0);
            statusAway.gameObject.SetActive(status == 3);
            
        }
    }

    /// <summary>
    /// A room qualifies only when its version equals NetworkLobby.version exactly, it is not full,
    /// and it is not blocked. A missing sessionIsBlocked key is first written into the room's
    /// properties as false.
    /// </summary>
    bool roomIsJoinable(RoomInfo room){

        if(room == null) return false;

        double version = (double)room.customProperties["version"];
        if(version < NetworkLobby.version) return false;
        if(version > NetworkLobby.version) return false;
        if(room.playerCount >= room.maxPlayers){
            return false;
        }

        if(!room.customProperties.ContainsKey("sessionIsBlocked")){
            room.customProperties["sessionIsBlocked"] = false;
        }

        bool sessionIsBlocked = (bool)room.customProperties["sessionIsBlocked"];
        if(sessionIsBlocked){
            return false;
        }

        return true;
    }
    /// <summary>
    /// Same rules, read from the create options, with ActorNr as the occupancy: ActorNr 4 against
    /// MaxPlayers 4 gives false.
    /// </summary>
    bool webRoomIsJoinable(WebRoomInfo WebRoom) {

        if (WebRoom == null) return false;

        double version = (double)WebRoom.CreateOptions.CustomProperties["version"];
        if (version < NetworkLobby.version) return false;
        if (version > NetworkLobby.version) return false;
        if (WebRoom.ActorNr >= WebRoom.CreateOptions.MaxPlayers)
        {
            return false;
        }

        if (!WebRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }

        bool sessionIsBlocked = (bool)WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (sessionIsBlocked)
        {
            return false;
        }

        return true;
    }

    public void Setup(DriftClubMember dcm, int itemIndex)
    {
        // Runs Awake by hand when Setup arrives first, so the placeholder material and default
        // flag exist before they are used.
        if (!inited)
            Awake();
        if (dcm != null)
        {
            // Your own row, and every row while club settings are open, never offers play.
            if (dcm.profileID == ConfigFile.UserId || MyClub.instance.showClubSettings)
            {
                playButton.SetActive(false);
            }
            else
            {
                if (NetworkLobby.UseWebRooms)
                {
                    bool isValid = webRoomIsJoinable(dcm.webRoom);
                    playButton.SetActive(isValid);
                }
                else
                {
                    bool isValid = roomIsJoinable(dcm.room);
                    playButton.SetActive(isValid);
                }
            }
            debugMemberId = dcm.profileID;
        }
        member = dcm;
        memberIndex = itemIndex;
        if(member != null)
        {
            // Restores the height that an earlier empty-row Setup collapsed to zero.
            transform.localScale = targetScale;
            name.text = member.name;
            // Rank is one-based: item index 0 shows "1".
            rank.TextKey = (memberIndex + 1).ToString();
            points.TextKey = member.xp.ToString();

            // Until the server reply sets flagDownloaded, the default flag is shown.
            if(member.flagDownloaded){ 
                SetFlag(member.country);
            }else{
                SetFlag(ConfigFile.defaultFlag);
            }
            
            // If no download has started for this member, the placeholder shows and one starts. If
            // one has started, the cached texture shows once it is done, and the placeholder shows
            // while it is still pending.
            if (!member.imageDownloading) {
                SetAvatar(null);
                StartCoroutine(LoadMemberImageUrl(member));
            }
            else
            {
                if (member.imageDownloaded) {
                    SetAvatar(member.image);
                }
                else
                {
                    SetAvatar(null);
                }
            }

            // The event results view hides every interactive and status control.
            if (MyClub.instance != null && MyClub.instance.showEventResults)
            {
                playButton.SetActive(false);
                kickButton.SetActive(false);
                select.gameObject.SetActive(false);
                statusON.gameObject.SetActive(false);
                statusOff.gameObject.SetActive(false);
                statusAway.gameObject.SetActive(false);
            }
            else
            {
                if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                {
                    // The select box is shown only when the local user owns the club, the row is
                    // someone else, and club settings are open.
                    if (member.profileID != ConfigFile.UserId &&
                       DriftClubManager.instance != null &&
                       DriftClubManager.instance.joinedClub.club_info.ownerId == ConfigFile.UserId)
                    {
                        kickButton.SetActive(false);
                        select.gameObject.SetActive(MyClub.instance.showClubSettings && true);
                    }
                    else
                    {
                        kickButton.SetActive(false);
                        select.gameObject.SetActive(false);
                    }
                }
                else
                {
                    kickButton.SetActive(false);
                    select.gameObject.SetActive(false);
                }

                UpdateStatus();
                // The checkbox reads member.selected, and OnChecked writes it back, so a selection
                // survives row reuse.
                select.isChecked = member.selected;
            }
        }else{
            transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
        }
    }

    void OnPlay()
    {
        // A soccer room needs the arena unlock. A password room opens a prompt whose answer
        // arrives in OnPasswordSubmit. Otherwise the club-event preference is set when the club
        // has an event, and the join coroutine starts.
        if (NetworkLobby.IsRoomSoccer(member.room, member.webRoom) && !ToggleUnlockButton.SoccerArena)
        {
            GuiManager.ShowYouDontHaveSoccerArena();
            return;
        }
        else if (NetworkLobby.IsRoomPasswordProtected(member.room, member.webRoom))
        {
            GuiManager.ShowEnterPasswordMessage(gameObject);
            return;
        }
        else
        {
            if (DriftClubManager.instance.joinedClub.club_event != null)
            {
                PlayerPrefsWrapper.SetString("ClubEvent", "true");
            }
            StartCoroutine("joinPlayerRoom");
        }
    }

    void OnPasswordSubmit(string password)
    {
        if (NetworkLobby.IsRoomPasswordEquals(member.room, member.webRoom, password))
        {
            if (DriftClubManager.instance.joinedClub.club_event != null)
            {
                PlayerPrefsWrapper.SetString("ClubEvent", "true");
            }
            StartCoroutine("joinPlayerRoom");
        }
        else
        {
            GuiManager.ShowWrongPasswordMessage();
        }
    }

    void OnPasswordCancel(string password)
    {
    }

    /// <summary>
    /// Leaves any current room, waits for the region search, and connects; web rooms use the member
    /// room's region code. It then polls every 0.2 s, with no timeout, until connected and in the
    /// lobby. The join goes ahead only if the cached player count is below the maximum, and it
    /// requests a token that arrives in TakeTheToken.
    /// </summary>
    IEnumerator joinPlayerRoom()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.Connect(member.webRoom.GetRegionCodeStr());
        }
        else
        {
            NetworkLobby.Connect();
        }
        
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(.2f);
        }
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(.2f);
        }

        GuiManager.DestroyLastProgress();

        int playerCount = NetworkLobby.UseWebRooms ? member.webRoom.ActorNr : member.room.playerCount;
        int maxPlayersCount = NetworkLobby.UseWebRooms ? member.webRoom.CreateOptions.MaxPlayers : member.room.maxPlayers;
        if (playerCount < maxPlayersCount)
        {
            NetworkLobby.Instance.state = "DoConnect";
            if (!tokenRequested)
            {
                tokenRequested = true;
                // The reply comes back to this row by the method name TakeTheToken.
                InAppRecieptManager.GiveMeToken(gameObject, "TakeTheToken", string.Empty);
            }
        }
    }

    /// <summary>
    /// A version of -1 means offline play and stops here. The join continues on an empty token
    /// error, or on any error while debugging.
    /// </summary>
    public void TakeTheToken(TokenReply tokenReply)
    {
        tokenRequested = false;
        if (NetworkLobby.version == -1) {
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            return;
        }
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            ExitGames.Client.Photon.Hashtable dummy = new ExitGames.Client.Photon.Hashtable();
            dummy["SessionToken"] = tokenReply.Token;
            dummy["SessionVip"] = tokenReply.Vip;
            dummy["SessionSandKing"] = tokenReply.SandKing;
            dummy["SessionBeast"] = tokenReply.Beast;
            dummy["SessionClubCar"] = tokenReply.ClubCar;
            dummy["CarID"] = CarInformations.GetSelectedCarID();
            dummy["platform"] = NetworkLobby.DevicePlatform;

            // These session values go out in one SetCustomProperties call before the name and the
            // remaining properties are set.
            PhotonNetwork.player.SetCustomProperties(dummy);

            // Falls back to "guest" plus a number from 0 to 998, since the int Random.Range
            // excludes its maximum, for example "guest417".
            string PlayerName = PlayerPrefsWrapper.GetString("playerName", "guest" + Random.Range(0, 999));
            PhotonNetwork.playerName = PlayerName;
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
            {
                PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
            }
            NetworkLobby.guiState = "Club";

            string roomName = NetworkLobby.UseWebRooms ? member.webRoom.GameId : member.room.name;
            PhotonNetwork.JoinRoom(roomName);
        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }

    void OnKick(){
        // The confirmation is pushed on the GUI stack under the "(DriftClub)" tag.
        GameObject holder = GuiManager.ShowKickPlayerFromClubConfirmation(this.gameObject,member.name);
        GuiManager.PushGui(holder,"(DriftClub)");
    }

    void DoKick()
    {
        Debug.Log("On Kick : testing "+member.profileID);
    }

    IEnumerator LoadMemberImageUrl(DriftClubMember memb)
    {
        // Set before the request, so other Setup calls for the same member wait instead of
        // starting another download. On an HTTP or reply error nothing else changes, and the row
        // keeps the placeholder.
        memb.imageDownloading = true;
        WWWForm form = new WWWForm();
        form.AddField("userID",memb.profileID);
        form.AddField("bundle",GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp",form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            PlayerInfoReply reply = LitJson.JsonMapper.ToObject<PlayerInfoReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                memb.country = reply.country_code;
                memb.flagDownloaded = true;

                // The row may have been rebound to another member while waiting, so only a
                // matching reference updates the flag.
                if (memb == member){
                    SetFlag(memb.country);
                }
                StartCoroutine(LoadMemberImage(memb, reply.avatar_url));
            }
        }

    }

    IEnumerator LoadMemberImage(DriftClubMember mem, string image_url)
    {
        // With no avatar URL, the picture is looked up from the first part of the profile id, and
        // the returned image URL has its size parameter rewritten.
        if (string.IsNullOrEmpty(image_url))
        {

            string id = utiles.GetFirstPartId(mem.profileID);
            string url = "https://www.googleapis.com/plus/v1/people/" + id + "?fields=image&key=" + GoogleAvatar.APIKey;
            WWW www = new WWW(url);
            yield return www;
            // Marked done whatever the outcome, so later Setup calls show the cached image, or the
            // placeholder if it is null, instead of retrying.
            mem.imageDownloaded = true;

            if (string.IsNullOrEmpty(www.error))
            {
                GoogleImage av = LitJson.JsonMapper.ToObject<GoogleImage>(www.text);
                imgsize = 32;
                av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
                WWW www1 = new WWW(av.image.url);
                yield return www1;

                if (string.IsNullOrEmpty(www1.error))
                {
                    if (mem == member)
                    {
                        SetAvatar(www1.texture);
                    }
                    mem.image = www1.texture;
                }
                else
                {
                    if (mem == member)
                    {
                        avatar.material = defaultAvatar;
                    }
                }

            }
            else
            {
                if (mem == member)
                {
                    avatar.material = defaultAvatar;
                }
            }

        }
        else
        {
            // On this path only a successful download sets imageDownloaded; a failure leaves the
            // placeholder and the flag false.
            WWW www = new WWW(image_url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (mem == member)
                {
                    SetAvatar(www.texture);
                }
                mem.image = www.texture;
                mem.imageDownloaded = true;
            }

        }
    }

    /// <summary>
    /// Each texture gets its own new material with the unlit transparent colored shader; null
    /// restores the shared placeholder.
    /// </summary>
    void SetAvatar(Texture2D texture)
    {
        if (texture != null)
        {
            Material newMat = new Material(Shader.Find("Unlit/Transparent Colored"));
            newMat.mainTexture = texture;
            avatar.material = newMat;
        }
        else
        {
            avatar.material = defaultAvatar;
        }
    }

    /// <summary>
    /// An empty code leaves the current flag as it is.
    /// </summary>
    void SetFlag(string country_code){
        if(!string.IsNullOrEmpty(country_code)){
            flag.File = "flags/flag_" + country_code;
        }
    }

    void OnChecked(bool check)
    {
        if (member != null)
        {
            member.selected = check;
        }
    }
}
