/*
 * Drives the club creation screen. On enable it shows one of three pages, depending on whether the
 * player already owns a club, has bought the right to create one, or still needs to buy it. The
 * buy flow waits for an in-app verification event before opening the creation form. The form
 * submits to DriftClubManager, whose OnCreateClub event reports the result back here to show a
 * message and then the owned club summary. Event handlers are attached in OnEnable and detached in
 * OnDisable.
 */
using UnityEngine;

public class CreateClub : MonoBehaviour
{

    #region Public Members

    private static CreateClub _instance;

    public static CreateClub instance
    {
        get
        {
            // Lazily finds the first active CreateClub in the scene and caches it; it stays null
            // if none exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType< CreateClub>();
            }
            return _instance;
        }
    }

    public UIInputDynamic nameInput;
    public UIInputDynamic titleInput;
    public UIInputDynamic descInput;
    public UITexture avatarImage;
    public UICheckbox isPublic;

    public GameObject registerationInfoPage;
    public GameObject createClubPage;
    public GameObject alreadyRegisteredPage;
    public GameObject infoPage;

    public bool buyInProgress = false;
    #endregion

    #region Methods

    void OnEnable()
    {
        loadAvatar(AvatarManager.myAvatarMedium);
        // All pages are hidden before one is chosen, so a page left open from an earlier visit
        // does not stay visible.
        registerationInfoPage.SetActive(false);
        createClubPage.SetActive(false);
        alreadyRegisteredPage.SetActive(false);

        if (DriftClubManager.instance.ownedClub == null)
        {
            if (DriftClubManager.boughtClub == true)
            {
                createClubPage.SetActive(true);
            }
            else
            {
                ShowRegisterationInfoPage();
            }
        }
        else
        {
            Debug.Log("Modify Club");
            ShowAlreadyRegisteredPage();
        }

        // Keeps the Buy button hidden while a purchase started earlier is still pending.
        utiles.findChildByName(registerationInfoPage, "Buy", false).gameObject.SetActive(!buyInProgress);

        DriftClubManager.OnCreateClub += new DriftClubManager._OnCreateClub(OnCreateClub);
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedAndroid;
    }

    void OnDisable()
    {
        // Removing a newly built delegate works because delegates compare equal by target and
        // method. Without these removals, each enable would add another handler.
        DriftClubManager.OnCreateClub -= new DriftClubManager._OnCreateClub(OnCreateClub);
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedAndroid;
    }

    public void Refresh()
    {
        if (!this.gameObject.activeSelf)
            return;
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
    }

    void purchaseFailedAndroid(string error, int response)
    {
        utiles.findChildByName(registerationInfoPage, "Buy", false).gameObject.SetActive(true);
    }

    void ShowInfo()
    {
        GameObject infopanel = (GameObject)GameObject.Instantiate(infoPage);
        infopanel.name = infoPage.name;
        GuiManager.PushGui(infopanel, "(DriftClub)");
    }

    void buyClub()
    {
	    Debug.LogError("buyClub");
	    // Subscribes before starting the purchase so the completion event cannot be missed.
	    ToggleUnlockButton.OnInAppVerificationComplete += OnBuyClubSucceed;
	    buyInProgress = true;
        ToggleUnlockButton.Instance.OnClubBuy();
        utiles.findChildByName(registerationInfoPage, "Buy", false).gameObject.SetActive(false);
    }

    void OnBuyClubSucceed()
    {
        buyInProgress = false;
        Debug.LogError("OnBuyClubSucceed");
	    // Unsubscribes itself so the handler runs once per purchase.
	    ToggleUnlockButton.OnInAppVerificationComplete -= OnBuyClubSucceed;
        registerationInfoPage.SetActive(false); 
        alreadyRegisteredPage.SetActive(false); 
        createClubPage.SetActive(true); 
    }

    void OnSubmit()
    {
        string error = string.Empty;

        // Only the name is required; title and description may be empty.
        if (nameInput.text.Length < 1)
        {
            error = "Name is missing";
        }

        if (string.IsNullOrEmpty(error))
        {
            DriftClub newClub = new DriftClub()
            {
                name = nameInput.text,
                title = titleInput.text,
                description = descInput.text,
                isPublic = isPublic.isChecked,
            };

            DriftClubManager.instance.CreateClub(newClub);
        }
        else
        {
            GuiManager.ShowCreateClubError(error);
        }
       
    }

    void OnRejoin()
    {
        DriftClubManager.instance.JoinClub(DriftClubManager.instance.ownedClub.club_info.name, DriftClubManager.instance.ownedClub.club_info.password);
    }

    void OnCreateClub(string error)
    {
	    Debug.LogError("OnCreateClub 1 ");
        if (string.IsNullOrEmpty(error))
        {
    
            // Reads ownedClub, so DriftClubManager must have set it before raising the event.
            // Private clubs also show their password.
            string info = DriftClubManager.instance.ownedClub.club_info.name + " Club created successfully.";
            if (!DriftClubManager.instance.ownedClub.club_info.isPublic)
            {
                info += "\n Your Password is : " + DriftClubManager.instance.ownedClub.club_info.password;
            }
            GuiManager.ShowCreateClubMessage(this.gameObject, info);	            
        }
        else
        {
            GuiManager.ShowCreateClubError(error);
        }
    }

    void OnCreateClubOK()
    {
        registerationInfoPage.SetActive(false);
        createClubPage.SetActive(false);
        ShowAlreadyRegisteredPage();
    }

    void ShowAlreadyRegisteredPage()
    {
        alreadyRegisteredPage.SetActive(true);
        string club_info = DriftClubManager.instance.ownedClub.club_info.name;
        if (!DriftClubManager.instance.ownedClub.club_info.isPublic)
        {
            club_info += ".\nPIN : " + DriftClubManager.instance.ownedClub.club_info.password;
        }
        // The label is found by this exact child name under the page.
        utiles.findChildByName<UILabel>(alreadyRegisteredPage, "Label : yourclubinfo", false).text = club_info;
    }

    void ShowRegisterationInfoPage()
    {
        registerationInfoPage.SetActive(true);
    }

    private void loadAvatar(Texture2D image)
    {
        if (avatarImage == null)
        {
            // Falls back to a child named avatar when the field is not assigned. A null image
            // leaves the current material in place.
            avatarImage = utiles.findChildByName<UITexture>(this, "avatar");
        }

        if (avatarImage != null)
        {
            if (image != null)
            {
                Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
                m.mainTexture = image;
                avatarImage.material = m;
            }
        }
    }
    #endregion
}
