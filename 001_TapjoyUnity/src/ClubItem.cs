#define SUBSPACED

using UnityEngine;
using System.Collections;
using LitJson;

public class ClubItem : BetterListItem
{

    public UILabelDynamic rank;
    public UILabel name;
    public UILabelDynamic points;
    public GameObject avatar;
    public UITextureDynamic flag;
    public UITextureDynamic locker;    
    public GameObject joinButton;

    private DriftClub club;

    private string defaultFlag = ConfigFile.defaultFlag;
    private static Texture2D defaultImage;

    private GuiManager gui;

#if SUBSPACED
    new private void Awake()
    {
        base.Awake();
	    if(defaultImage == null)
	    {
		    UITexture tex = avatar.GetComponent<UITexture>();
		    if(tex)
				{
			defaultImage = (Texture2D)tex.mainTexture;
				}
	    }
    }
#endif

    public void Setup(DriftClub dc, int itemIndex)
    {
#if SUBSPACED
        if(inited == false)
            Awake();
#endif
        club = dc;
        if (club != null)
        {
			club.clubIndex = itemIndex;
#if SUBSPACED
            this.transform.localScale = targetScale;
#endif

            name.text = club.name;
            rank.TextKey = (club.clubIndex+1).ToString();
            points.TextKey = club.point.ToString();
            if (club.isPublic == true)					
                locker.File = "unlock" ;
            else						
                locker.File = "lock" ;
            locker.SetEnabled(!club.isPublic);

            if (dc.infoDownloaded == true)
            {
                    SetFlag(dc.country);
                SetAvatar(dc.image);
                
            }
            else
            {
                if (dc.infoDownloading == false)
                {
                    StartCoroutine(LoadClubImageUrl(dc));
                }
                else
                {
                    SetFlag(defaultFlag);
                    SetAvatar(defaultImage);
                }
            }
            if (DriftClubManager.instance.ownedClub != null && DriftClubManager.instance.ownedClub.club_info.ID == club.ID)
            {
                joinButton.SetActive(true);
            }
            else if (DriftClubManager.instance.joinedClub != null && DriftClubManager.instance.joinedClub.club_info.ID == club.ID)
            {
                joinButton.SetActive(false);
            }
            else if (club.memberCount >= 1000)
            {
                joinButton.SetActive(false) ;
            }

            else
                joinButton.SetActive(true);
        }
        else
        {
#if SUBSPACED
            this.transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
#endif
        }
    }

    void OnJoinClicked()
    {
        if (club.ownerId == ConfigFile.UserId && GameConfig.bundleIdentifier == "com.norvotor.driftwars")
        {
            if(gui == null)
            {
	            gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;   
           }
            GameObject ownerMessage = GuiManager.ShowEnterPasswordMessage(this.gameObject);
            GuiManager.PushGui(ownerMessage, "(DriftClub)");
        }
        else if (club.isPublic == false && club.ownerId != ConfigFile.UserId)
        {
	        if(gui == null)
	        {
		        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
	        }
            GameObject obj = GuiManager.ShowEnterPasswordMessage(this.gameObject);
            GuiManager.PushGui(obj, "(DriftClub)");
        }
        else
        {
	        string pass = string.Empty;
            if(DriftClubManager.instance != null)
            {
                if (DriftClubManager.instance.ownedClub != null)
                {
                    pass = string.IsNullOrEmpty(DriftClubManager.instance.ownedClub.club_info.password) ? string.Empty : DriftClubManager.instance.ownedClub.club_info.password;
                }
            }
            OnPasswordSubmit(pass);
        }
    }

    void OnPasswordSubmit(string password)
    {
        if(DriftClubManager.instance != null)
        {
            DriftClubManager.instance.JoinClub(club.name, password);
        }
    }

    void OnPasswordCancel(string password)
    {
    }

    IEnumerator LoadClubImageUrl(DriftClub _club)
    {
        _club.infoDownloading = true;
	    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloading = true;

        WWWForm form = new WWWForm();
        form.AddField("userID", _club.ownerId);
        form.AddField("bundle",GameConfig.bundleIdentifier);

        WWW w = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);
        yield return w;

        if (string.IsNullOrEmpty(w.error))
        {
            PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(w.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                if (club == _club)
                { 
                    SetFlag(reply.country_code);
                }
                StartCoroutine(LoadClubImage(_club, reply.avatar_url, reply.country_code));
            }
        }
    }

    IEnumerator LoadClubImage(DriftClub _club ,string image_url, string country)
    {	
        _club.country = country;
        if(club == _club)
        {
            SetFlag(country);
        }
        
        if (_club.clubIndex >= 0 && _club.clubIndex < DriftClubManager.instance.availableDriftClubs.Count)
        {
            DriftClubManager.instance.availableDriftClubs[_club.clubIndex].country   = country; 
        }

        if (string.IsNullOrEmpty(image_url))
        {	
            string id = utiles.GetFirstPartId(_club.ownerId);
            string url = "https://www.googleapis.com/plus/v1/people/"+id+"?fields=image&key=" + GoogleAvatar.APIKey;
            WWW w = new WWW(url);
            yield return w;


        
            if (string.IsNullOrEmpty(w.error))
            {
	            GoogleImage av = JsonMapper.ToObject<GoogleImage>(w.text) as GoogleImage;
		        imgsize = 32;
                av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
		
                WWW w1 = new WWW(av.image.url);
                yield return w1;
                if (string.IsNullOrEmpty(w1.error))
                {
                    if (club == _club)
                    {
                        SetAvatar(w1.texture);
                    }
                    _club.image = w1.texture;
                    _club.infoDownloaded = true;

                    if (_club.clubIndex >= 0 && _club.clubIndex < DriftClubManager.instance.availableDriftClubs.Count)
                    {
                        DriftClubManager.instance.availableDriftClubs[_club.clubIndex].image = w1.texture;
                        DriftClubManager.instance.availableDriftClubs[_club.clubIndex].country = country; 
                        DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloaded = true;		
                    }

                }
            }
            else
            {
                if (_club.ownerId.Contains("G:"))
                {
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloading = false;
				
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloaded = true;												
                    _club.infoDownloading = false;
                    _club.infoDownloaded = true;
                }
                else
                {	
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloading = false;
                    _club.infoDownloading = false;
                }
            }
        }
        else
        {
            WWW w = new WWW(image_url);
            yield return w;
            if (string.IsNullOrEmpty(w.error))
            {
                if (club == _club)
                {
                    SetAvatar(w.texture);
                }
                _club.image = w.texture;
                _club.country = country;
                _club.infoDownloaded = true;

                if (_club.clubIndex >= 0 && _club.clubIndex < DriftClubManager.instance.availableDriftClubs.Count)
                {
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].image = w.texture;
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].country = country; 
                    DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloaded = true;
                }
            }
            else
            {
                DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloading = false;
                DriftClubManager.instance.availableDriftClubs[_club.clubIndex].infoDownloaded = true;
                _club.infoDownloading = false;
                _club.infoDownloaded = true;
            }
        }
    }

    private void SetAvatar(Texture2D texture)
    {
        if (texture != null)
        {
            UITextureDynamic uiT = avatar.GetComponent<UITextureDynamic>();
            if (uiT != null)
            {
                GameObject.DestroyObject(uiT);
            }
	
            UITexture nUI = avatar.GetComponent<UITexture>();
            if (nUI == null)
            {
                nUI = avatar.AddComponent<UITexture>() as UITexture;
            }
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = texture;
            nUI.material = m;
            nUI.enabled = true;        
        }
        else
        {
            UITextureDynamic uiT = avatar.GetComponent<UITextureDynamic>();
            if (uiT == null)
            {
                uiT = avatar.AddComponent<UITextureDynamic>() as UITextureDynamic;
            }
            uiT.File = "Profile";
            uiT.enabled = true;
        }

    }

    private void SetFlag(string country_code)
    {
        if (!(string.IsNullOrEmpty(country_code) || flag.File.Contains(country_code)))
        {
            flag.File = "flags/flag_" + country_code ;
        }
    }

}
