/*
 * Shows a profile avatar and a flag on one leaderboard row, and fetches missing avatars for the
 * board as a whole. Each icon adds itself to the static `all` list in Awake and removes itself in
 * OnDestroy. Start gives the avatar and flag their own materials, which hold shared default
 * textures. LoadAvatarFor checks `lview.avatarImages` by the id's first part; on a miss it asks
 * the server for an avatar URL, downloads the image (directly, or after a profile lookup), caches
 * it and applies it to the icon whose CurrentProfileId matches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LeaderBoardItemIcon : MonoBehaviour
{
	public GameObject avatar;
    public LeaderBoardView2 lview;
	public JoinWatchButton joinWatchButton;
    public string CurrentProfileId;
	public int imgsize = 100;
	private UITexture uiTex;
    public UITexture flag;
    	
    static Texture2D defaultFlag;
    static Texture2D defaultFace;

    /// <summary>
    /// A static registry lets a download finished on one icon update another icon showing the same
    /// profile.
    /// </summary>
    public static List<LeaderBoardItemIcon> all = new List<LeaderBoardItemIcon>();		

    void Awake()
    {                        
        all.Add(this);
		// Awake runs before Start, so the button is already hidden when the row first renders.
		if (joinWatchButton)
		{			
			joinWatchButton.gameObject.SetActive(false);			
		}
    }
	
    void Start()
	{				        
        fillAvatar();
        fillFlag();		
	}

   public void fillAvatar()
    {
        if (avatar == null)
        {
            return;
        }
        uiTex = avatar.GetComponent<UITexture>();
        if (uiTex == null)
        {
            uiTex = avatar.AddComponent<UITexture>();
        }        
        // A new material per icon means changing mainTexture affects only this icon; OnDestroy
        // destroys the material last assigned here.
        var mat = new Material(Shader.Find("Unlit/Transparent Colored"));
        uiTex.material = mat;       
        // Both default textures are held in static fields, so they are loaded once and shared by
        // every icon.
        if (defaultFace == null)
        {
            defaultFace = Resources.Load<Texture2D>("theme1/HD/Profile");
        }
        uiTex.material.mainTexture = defaultFace;
    }

    public void fillFlag()
    {
        if (defaultFlag == null)
        {
            // The flag file name is built from ConfigFile.defaultFlag; a row's real country is not
            // applied here.
            defaultFlag = Resources.Load<Texture2D>("theme1/HD/flags/flag_" + ConfigFile.defaultFlag);
        }
        flag = utiles.findChildByName<UITexture>(transform, "flag", false);
        var mat = new Material(Shader.Find("Unlit/Transparent Colored"));
        mat.mainTexture = defaultFlag;
        flag.material = mat;       
    }
    
    void OnDestroy()
    {
        all.Remove(this);
        // Materials created at runtime are not freed with their GameObject, so they are destroyed
        // explicitly.
        if (uiTex != null) Destroy(uiTex.material);
        if (flag != null) Destroy(flag.material);
    }
    
    void OnSelectItem()
    {
    }

    void OnUnSelectItem()
    {
    }

    public void LoadAvatarFor(string profileId)
    {
        // The cache key is the first part of the id, and onDownloadDone receives the same key as
        // download user data.
        string id = utiles.GetFirstPartId(profileId);
        if (lview.avatarImages.ContainsKey(id))
        {
            var texAsset = lview.avatarImages[id];
            if (CurrentProfileId == id)
            {
                SetAvatar(texAsset);
            } else
            {
                // When this icon is not showing the profile, only the first registered icon with a
                // matching id is updated.
                LeaderBoardItemIcon icon = all.Find(x => { return x.CurrentProfileId == id; });
                if (icon != null)
                    icon.SetAvatar(texAsset);
            }
        } else
        {
            // Storing the placeholder before the request means later calls for the same id hit the
            // cache branch instead of starting another download.
            lview.avatarImages[id] = defaultFace;
            StartCoroutine(LoadMemberImageUrl(profileId));
        }
    }

    IEnumerator LoadMemberImageUrl(string profileId)
    {
        if (defaultFace == null)
        {
            defaultFace = Resources.Load<Texture2D>("theme1/HD/Profile");
        }

        WWWForm form = new WWWForm();
        form.AddField("userID", profileId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        // The server reply is mapped to PlayerInfoReply, and its avatar_url decides in
        // LoadMemberImage which download path runs.
        WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(www.text);
            if (String.IsNullOrEmpty(reply.error))
            {
                LoadMemberImage(profileId, reply.avatar_url);
            } else
            {
                Debug.LogError(GameConfig.bundleIdentifier + ": " + reply.error + "->" + profileId);
            }
        }
        else
        {
            Debug.LogError(www.error);
        }
    }
			    				
    /// <summary>
    /// Handles the profile-lookup reply; userData is the id that LoadMemberImage passed as user
    /// data.
    /// </summary>
    void onDownloadUrlDone(DownloadTask d)
    {
        string id = (string)d.userData;
        string profileId = utiles.GetFirstPartId(id);
        if (String.IsNullOrEmpty(d.error))
        {			
			GoogleImage g =  JsonMapper.ToObject<GoogleImage>(d.text);
			imgsize = 32;
			// With imgsize set to 32 just before, a URL containing "sz=50" is rewritten to request
			// "sz=32".
			g.image.url = g.image.url.Replace("sz=50", "sz="+imgsize);
			DownloadManager.Download(g.image.url, profileId, onDownloadDone);						
        }
    }
    void onDownloadDone(DownloadTask d)
    {
        if (String.IsNullOrEmpty(d.error))
        {
            if (d.texture != null)
            {
                string profileId = (string)d.userData;
                lview.avatarImages[profileId] = d.texture;                
                if (CurrentProfileId == profileId)
                {
                    SetAvatar(d.texture);
                } else
                {
                    LeaderBoardItemIcon icon = all.Find(x => { return x.CurrentProfileId == profileId; });
                    if (icon != null)
                        icon.SetAvatar(d.texture);
                }                
            } else
            {
                Debug.LogError("null texture");
            }
        } else
        {
            Debug.LogError(d.error);
        }
    }

    /// <summary>
    /// Covers three cases: an empty URL with a plain id triggers the profile lookup, a non-empty
    /// URL is downloaded directly, and an empty URL on an id containing "G:" or "-" does nothing,
    /// so the placeholder stays.
    /// </summary>
    void LoadMemberImage(string profileId, string image_url)
    {
        if (String.IsNullOrEmpty(image_url) && !profileId.Contains("G:") && !profileId.Contains("-"))
        {			
			string userID = utiles.GetFirstPartId(profileId);
			string request = "https://www.googleapis.com/plus/v1/people/"+ userID +"?fields=image&key="+ GoogleAvatar.APIKey;							
            DownloadManager.Download(request, userID, onDownloadUrlDone);			
        } else
        if (!String.IsNullOrEmpty(image_url))
        {
            string userID = utiles.GetFirstPartId(profileId);            
            DownloadManager.Download(image_url, userID, onDownloadDone);
        }
    }

    /// <summary>
    /// Builds the material on demand if Start has not run yet; a null texture is logged and leaves
    /// the current image.
    /// </summary>
    public void SetAvatar(Texture2D texture)
    {
        if (texture != null)
        {
            if (uiTex == null)
            {
                fillAvatar();
            }
            uiTex.material.mainTexture = texture;
        } else
        {
            Debug.LogError("????");
        }
    }   
}
