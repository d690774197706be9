/*
 * Fills a player profile screen from JSON returned by profile_info.jsp. From that screen the
 * viewer can report the player, rename themselves or upload a new avatar. LoadProfile starts a
 * coroutine, and a successful reply is stored in profileInfo and passed to Setup, which fills
 * labels, progress bars and icons and starts the image downloads. When me is set, the screen shows
 * the local player, with the name from PlayerPrefsWrapper and the avatar from AvatarManager.
 * Review results and picked images arrive through events and callbacks that update the same
 * widgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Prime31;

using LitJson;

using UnityEngine;

public class UserInfo : MonoBehaviour 
{
	public	UITexture			avatar;
	public	UITexture			clubImage;
	public	UITextureDynamic	favCarIcon;
	public	UITextureDynamic	favAreaIcon;
	public	UITextureDynamic	flag;

	public	UILabel			PlayerName;
	public	UILabel			overallRank;
	public	UILabel			countryRank;
	public	UILabel			currentXP;
	public	UILabel			joinDate;
	public	UILabel			lastOnline;
	public	UILabel			isOnline;
	public	UILabel			clubName;
	public	UILabel			clubRank;
	public	UILabel			clubMembersCount;
	public	UILabel			likesCount;
	public	UILabel			conesCount;
	public	UILabel			winloseRatio;
	public	UILabel			ratedGames;
	public	UILabel			averageRatings;
	public	UILabel			totalRatingCounts;
	public	progressBarGUI	winlooseProgress;
	public	progressBarGUI	ratingsProgress;
	public	UILabel			carsCount;
	public	UILabel			daysPlayed;
	public	UILabel			friendsCount;

	public	GameObject		club;
	public	GameObject		noClub;

	private	ProfileInfo		profileInfo;

	public	bool			me = false;
	
	public	GameObject		TheCars;
	
	private	string			playerId;
	private	string			playerName;
	private	string			reportText = string.Empty;
	private	Vector2			imageSize = new Vector2(256.0f, 256.0f);
	
	/// <summary>
	/// Static, so the fallback material is loaded in the first Awake and shared by every instance;
	/// it also serves as the club image fallback.
	/// </summary>
	private static Material	defaultAvatar;
	
	private	Texture2D		imageToBeUploaded;

	private	void			Awake()
	{
		if (defaultAvatar == null)
		{
			defaultAvatar = Resources.Load<Material>("theme1/HD/Profile1");
		}
	}
	
	void			Start () 
	{
		favAreaIcon.gameObject.SetActive(false);
		favCarIcon.gameObject.SetActive(false);
		
		overallRank.text	= "...";
		countryRank.text	= "...";
		currentXP.text		= "...";
		
		// Shows the default avatar until a real image is available.
		LoadAvatar(null);
		
		if (me)
		{
			PlayerName.text	= PlayerPrefsWrapper.GetString("playerName", string.Empty);
			LoadProfile(playerId);
			
			LoadAvatar(AvatarManager.myAvatarLarge);
		}
	}
	
	void 	OnEnable()
	{
		// Subscribed on enable and removed in OnDisable so a hidden screen doesn't react to posted
		// reviews.
		ReviewSystem.OnPostReview	+= 	OnPostReviewDone;
		
		if (me)
		{
			if (profileInfo == null)
			{
				LoadProfile(ConfigFile.UserId);
			}
			
			if (profileInfo != null)
				Setup();
			
			// OnDisable removes this handler even when me is false; removing a handler that was
			// never added has no effect.
			EtceteraAndroidManager.albumChooserSucceededEvent += imageLoaded;
		}
	}
	
	void	OnDisable()
	{
		ReviewSystem.OnPostReview	-=	OnPostReviewDone;
		EtceteraAndroidManager.albumChooserSucceededEvent -= imageLoaded;
	}
	
	
	public	void	LoadProfile(string userId)
	{
		playerId = userId;
		StartCoroutine(getProfileInfo(userId));
	}
	
	
	IEnumerator		getProfileInfo(string userId)
	{
		GuiManager.ShowPleaseWait(gameObject);
		
		// For the local player in one specific bundle the ID sent carries a suffix, and the
		// suffixed ID is what gets stored in profileInfo.userId.
		if ((ConfigFile.UserId == userId) && (GameConfig.bundleIdentifier == "com.norvotor.driftwars"))
		{
			userId	+=	"_#$_" + GameConfig.bundleIdentifier;
		}
		
		WWWForm form	= new WWWForm ();
		form.AddField("userID", userId);
		
		WWW	www = new WWW(ConfigFile.SERVER_URL + "profile_info.jsp", form);
		yield return www;
		
		if (www.error == null)
		{
			Debug.Log(	"profile_info for : " + userId +
						"---" + www.text);
			
			ProfileInfo pi = JsonMapper.ToObject<ProfileInfo>(www.text);
			// A reply can arrive without a transport error yet carry an error field; only a reply
			// with an empty error replaces profileInfo.
			if (string.IsNullOrEmpty(pi.error))
			{
				profileInfo = pi;
				profileInfo.userId = userId;
				Setup();
			}
			else
			{
				Debug.LogError("getProfile info error : " + pi.error);
			}
		}
		else
		{
			Debug.LogError("getProfile info error : " + www.error);
		}
		
		// Closes the please-wait shown at the start; the coroutine has no early exit, so this runs
		// on every path.
		GuiManager.DestroyLastProgress();
	}
	
	/// <summary>
	/// Requires profileInfo to be set; it is called after a successful load, or from OnEnable when
	/// a profile is already held.
	/// </summary>
	private	void	Setup()
	{		
		SetFavouriteCar(profileInfo.favourite_car);
		SetFavouriteArea(profileInfo.favourite_area);
		
		string overallRankText = profileInfo.overall_rank.ToString();
		overallRank.GetComponent<UILabelAnimated>().Text	= overallRankText;
		countryRank.GetComponent<UILabelAnimated>().Text	= profileInfo.country_rank.ToString();
		currentXP.GetComponent<UILabelAnimated>().Text		= profileInfo.current_xp.ToString();
		
		likesCount.GetComponent<UILabelAnimated>().Text		= profileInfo.like_count.ToString();
		conesCount.GetComponent<UILabelAnimated>().Text		= profileInfo.multi_cones.ToString();
		
		UILabelRankScale	rankScale = overallRank.GetComponent<UILabelRankScale>();
		if (rankScale != null)
		{
			// Passes the digit count of the rank, for example 4 for rank 1234.
			rankScale.Refresh(overallRankText.Length);
		}
		
		// join_date and last_online arrive as Unix timestamps in strings and are shown as
		// current-culture short dates.
		joinDate.text		= utiles.UnixTimeStampToDateTime(long.Parse(profileInfo.join_date)).ToShortDateString();
		lastOnline.text		= utiles.UnixTimeStampToDateTime(long.Parse(profileInfo.last_online)).ToShortDateString();
		
		
		// Exactly one of the two labels is visible: an online player shows the online marker
		// instead of a last-online date.
		lastOnline.enabled	= !profileInfo.is_online;
		isOnline.enabled	= profileInfo.is_online;
		
		noClub.SetActive(profileInfo.no_club);
		club.SetActive(!profileInfo.no_club);
		
		clubName.text			= profileInfo.club_name;
		clubRank.text			= profileInfo.club_rank.ToString();
		clubMembersCount.text	= profileInfo.club_members_count.ToString();
		
		carsCount.text	= profileInfo.cars_owned.ToString();
		daysPlayed.text	= profileInfo.days_played.ToString();
		friendsCount.text	= profileInfo.friends_count.ToString();
		
		// game_result is read by position as won, loss, crash, draw, disconnect; draw and
		// disconnect don't count toward rated games.
		int won			= profileInfo.game_result[0];
		int loss		= profileInfo.game_result[1];
		int crash		= profileInfo.game_result[2];
		int draw		= profileInfo.game_result[3];
		int disconnect	= profileInfo.game_result[4];
		
		// Stays 0 when won, loss and crash are all zero, avoiding a divide by zero. Example: won 3,
		// loss 0, crash 1 gives 3/4 = 75 %.
		float ratios	= 0f;
		int totalWinLoss = won + loss + crash;
		if (totalWinLoss > 0)
			ratios = (won / (float)totalWinLoss) * 100f;
		winloseRatio.text = mathUtiles.ToInt(ratios) + " %";
		winlooseProgress.progress = Mathf.RoundToInt(ratios);
			
		ratedGames.text		= totalWinLoss.ToString();
		
		// Divides the rating by 5 to get a percentage: 4.2 gives 84.
		float averageRatingsF	= ((float)profileInfo.rating/5f) * 100f;
		ratingsProgress.progress	= Mathf.RoundToInt(averageRatingsF);
		
		averageRatings.text		= profileInfo.rating.ToString("0.0");
		totalRatingCounts.text	= profileInfo.rating_count.ToString();
		
			
		flag.File = "flags/flag_" + profileInfo.country;
		
		
		if (me)
		{
			// The local player's avatar comes from AvatarManager, while other players' avatars are
			// downloaded by URL at the large size.
			LoadAvatar(AvatarManager.myAvatarLarge);
		}
		else
		{
			PlayerName.text = profileInfo.name;

			DownloadTask	task = new DownloadTask
			{
				id		= profileInfo.userId,
				url		= profileInfo.avatar_url,
				userData = AvatarManager.AvatarSize.Large,
				onDone	= OnDownloadDoneAvatar
			};
	
			AvatarManager.DownloadImage(task);
		}
		
		// The club image is fetched in both cases, and a failed download leaves the current club
		// image in place.
		AvatarManager.DownloadImage(profileInfo.club_image_url, OnDownloadDoneClubImage);
	}
	
	private	void	OnDownloadDoneAvatar(DownloadTask d)
	{
		if (string.IsNullOrEmpty(d.error))
		{
			LoadAvatar(d.texture);
		}
		else
		{
			LoadAvatar(null);
		}
	}
	
	private	void	OnDownloadDoneClubImage(DownloadTask d)
	{
		if (string.IsNullOrEmpty(d.error))
		{
			LoadClubImage(d.texture);
		}
	}
	
	private	void	OnPostReviewDone(PostReviewReply reply)
	{
		if (string.IsNullOrEmpty(reply.error))
		{
			// Uses the same percentage mapping as Setup, with the rating returned after a review
			// is posted.
			float averageRatingsF	= ((float)reply.rating/5f) * 100f;
			ratingsProgress.progress	= Mathf.RoundToInt(averageRatingsF);
			averageRatings.text		= reply.rating.ToString("0.0");
			totalRatingCounts.text	= reply.rating_count.ToString();
		}
	}
	
	private	void	SetFavouriteCar(string carId)
	{
		// Looks for car data among active CarInformations first, and under TheCars only when none
		// are found.
		CarInformations[] cars = FindObjectsOfType<CarInformations>();
		if (cars.Length == 0)
		{
			if (TheCars != null)
			{
				cars = utiles.getAllComponents<CarInformations>(TheCars.transform);
			}
		}
		
		if (cars.Length > 0)
		{
			// A car matches when either its high or low detail asset name equals the favourite car
			// ID; no match leaves the icon hidden.
			CarInformations myCar = cars.ToList().Find(x => (x.carModelHIAsset == carId || x.carModelLOWAsset == carId));
			if (myCar != null)
			{
				favCarIcon.gameObject.SetActive(true);
				setUV(myCar.IconIndex);
			}
		}
		else
		{
			favCarIcon.File = "test";
		}
	}

	private	void	SetFavouriteArea(string areaname)
	{
		if (string.IsNullOrEmpty(areaname) == true)
		{
			favAreaIcon.File = "test";
			return;
		}

		favAreaIcon.File = TrackListData.GetDataOf(areaname).icon;
		favAreaIcon.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Selects one cell of an icon atlas with 8 columns and 16 rows, counting rows from the top
	/// because v is flipped. Index 10 gives u = 2 and v = 15 - 1 = 14, so the cell spans x 0.25 to
	/// 0.375 and y 0.875 to 0.9375. The corners are added top-right, bottom-right, bottom-left,
	/// top-left.
	/// </summary>
	private	void	setUV(int index)
	{
		int u		= index % 8;
		int v		= 15 -  index / 8;
		float unit	= 0.125f;
		float vr	= 0.0625f;
		
		favCarIcon.uv.Clear();
		favCarIcon.uv.Add(new Vector2( u * unit + unit	,	v * vr + vr	));
		favCarIcon.uv.Add(new Vector2( u * unit + unit	,   v * vr    ));
		favCarIcon.uv.Add(new Vector2( u * unit  		,   v * vr	));
		favCarIcon.uv.Add(new Vector2( u * unit 		,	v * vr + vr	));
		favCarIcon.MarkAsChanged();
	}
	
	private	void	LoadAvatar(Texture2D image)
	{
		if (avatar != null)
		{
			if (image != null)
			{
				// A new material is built for each image so the shared defaultAvatar material is
				// never changed.
				Material m	= new Material(Shader.Find("Unlit/Transparent Colored"));
				m.mainTexture	= image;
				avatar.material	= m;
			}
			else
			{
				avatar.material = defaultAvatar;
			}
		}
	}
	
	private	void	LoadClubImage(Texture2D image)
	{
		// A texture with zero width is ignored and the current image stays, while null falls back
		// to the default material.
		if (image != null && image.width < 1)
		{
			return;
		}
		if (clubImage != null)
		{
			if (image != null)
			{
				Material m	= new Material(Shader.Find("Unlit/Transparent Colored"));
				m.mainTexture	= image;
				clubImage.material	= m;
			}
			else
			{
				clubImage.material = defaultAvatar;
			}
		}
	}
	
	private	void	LoadReviews()
	{
		ReviewSystem.Instance.Load(playerId);
	}
	
	private	void	EditPlayerName()
	{
		playerName	= PlayerPrefsWrapper.GetString("playerName", string.Empty);
		
		GameObject g = GuiManager.ShowEditPlayerName(
			gameObject, playerName);
		
		GuiManager.PushGui(g, "ProfilePage");
	}
	
	private	void	OnOKEditPlayerName(string name)
	{	
		if (!string.IsNullOrEmpty(name))
		{
			if (Social.localUser != null)
			{
				// The current social user name is saved under overrideSocialName before the chosen
				// name is stored.
				PlayerPrefsWrapper.SetString("overrideSocialName",	
					Social.localUser.userName);
			}
			
			PlayerPrefsWrapper.SetString("playerName", name);
			
			PlayerName.text = PlayerPrefsWrapper.GetString("playerName", string.Empty);
			
			PlayerPrefsWrapper.Save();
			
			GameData.UploadEmptyData();

			if (DriftClubManager.instance != null)
			{
				DriftClubManager.instance.ChangeName(name);
			}
		}
		else
		{
			// An empty entry restores the name that was read when the editor opened.
			PlayerName.text	= playerName;
		}
		
		if (GarageName.instance != null)
		{
			GarageName.instance.Refresh();
		}
	}
	
	private	void	OnCancelEditPlayerName(string name)
	{
	}

	public	void	DoReport()
	{
		reportText = string.Empty;
		
		GameObject msgdialog = GuiManager.ShowReportPlayerText(gameObject);
		GuiManager.PushGui(msgdialog, "FriendsProfile");
	}
	
	public	void	OnReportTextOk()
	{
		if (profileInfo == null)
		{
			return;
		}
		
		// reportText is filled by OnReportText; empty or whitespace-only text asks the user for
		// text instead of sending.
		if (!string.IsNullOrEmpty(reportText) && (reportText.Trim().Length > 0))
		{
			DoReport(profileInfo.userId, reportText);
		}
		else
		{
			GameObject msgdialog = GuiManager.ShowEnterTextToProceed(gameObject);
			GuiManager.PushGui(msgdialog, "Messages/ReportPlayerText");
		}
	}
	
	private	void 	OnEnterTextToProceedOk()
	{
		GuiManager.Pop();
	}
	
	public	void	OnReportTextCancel()
	{
		GuiManager.Pop();
	}
	
	public	void	OnReportText(MessageInput input)
	{
		reportText = input.Text;
	}
	
	private	void	DoReport(string to, string comment)
	{
		StartCoroutine(_DoReport(to, comment));
	}
	
	private	IEnumerator	_DoReport(string to, string comment)
	{
  	  	// When offline, the report is abandoned and the GUI stack cleared before any request is
  	  	// made.
  	  	if (NetworkChecker.CheckInternetConnection() == false)
		{
			GuiManager.DestroyLastProgress();
			GuiManager.ShowDriftClubIsNotAvailableInOffline();
			GuiManager.ClearGui();
			yield break;
		}
	
		GuiManager.ShowReportingPlayer(gameObject);
		
		WWWForm	form = new WWWForm();
		form.AddField("userID",		ConfigFile.UserId);
		form.AddField("bundle",		GameConfig.bundleIdentifier);
		form.AddField("token",		ConfigFile.UserToken);
		form.AddField("name",		PlayerPrefsWrapper.GetString("playerName", string.Empty));
		
		form.AddField("to",			to);
		form.AddField("comment",	comment);
		
		WWW	www = new WWW(	ConfigFile.REVIEW_SERVER_URL + "add_report.jsp",
							form);
		
		yield return www;
		
		GuiManager.DestroyLastProgress();
		
		if (string.IsNullOrEmpty(www.error))
		{
			UserReportReply	reply = JsonMapper.ToObject<UserReportReply>(www.text);
			// Shows the reply's message on success and its error text otherwise; a transport error
			// is only logged.
			if (string.IsNullOrEmpty(reply.error))
			{
				GuiManager.ShowReportPlayerMessage(reply.message);
			}
			else
			{
				GuiManager.ShowReportPlayerMessage(reply.error);
			}
		}
		else
		{
			Debug.LogError(www.error);
		}
	}
		
	private	void	OnUploadImage()
	{
		EtceteraAndroid.promptForPictureFromAlbum("albumImage.png");
	}
	
	// Event subscription
	public void imageLoaded( string imagePath )
	{
		if (string.IsNullOrEmpty(imagePath))
		{
			Debug.LogError("imagePath is null");
			return;
		}
		
		Debug.Log( "albumChooserSucceededEvent: " + imagePath );
		
		Vector2 imageSizeAtPath	= EtceteraAndroid.getImageSizeAtPath(imagePath);
		Debug.Log("image size: " + imageSizeAtPath);
		
		// Passes the ratio of the 256 target width to the picked image's width: a 1024-wide image
		// gives 0.25.
		EtceteraAndroid.scaleImageAtPath(imagePath, imageSize.x/imageSizeAtPath.x);

		Texture2D image = EtceteraAndroid.textureFromFileAtPath(imagePath);
		if (image != null)
		{
			// The texture is held until the confirmation dialog answers: _DoUploadOK uploads it
			// and _DoUploadCancel drops it.
			imageToBeUploaded	= image;
			GuiManager.ShowUploadImageMessage(gameObject, image);
		}
		else
		{
			Debug.LogError("EtceteraAndroid.textureFromFileAtPath : " +
							imagePath + " is null...");
		}
	}	
	
	private	void	_DoUploadOK()
	{
		if (imageToBeUploaded != null)
		{
			// The avatar is shown at once, before the upload completes.
			LoadAvatar(imageToBeUploaded);
			AvatarManager.UploadImage(	imageToBeUploaded, 
									UploadImageCallBack);
		}
	}

	private	void	_DoUploadCancel()
	{
		imageToBeUploaded	= null;
	}
	
	private	void	UploadImageCallBack(AvatarManager.CallBacks code)
	{
		Debug.Log("UploadImageCallBack : " + code.ToString());
		
		// Cleared whatever the result; only an upload failure shows a message.
		imageToBeUploaded = null;
		
		if (code == AvatarManager.CallBacks.UploadFailed)
		{
			GuiManager.ShowServerNotRespondingTryLater(gameObject);
		}
	}
}
