/*
 * Shows the club event tiers the player can buy. On enable it preselects the tier one above the
 * joined club's current event, highlights that tab and its reward panel, and decides whether the
 * buy button appears. BuyEvent then either creates a free event directly or starts an in-app
 * purchase for the stored product id.
 */
using UnityEngine;

public class BuyEventPage : MonoBehaviour 
{
	public GameObject free;
	public GameObject premium;
	public GameObject gold;
	public GameObject platinum;
	public GameObject buyButton;
	public UITextureDynamic eventInfoImage;
	public GameObject freeReward;
	public GameObject premiumReward;
	public GameObject goldReward;
	public GameObject platinumReward;

	private string id;
	private int type;

	void Start () 
	{

	}
	
	/// <summary>
	/// Reads joinedClub.club_event, so joinedClub must be set before the page is enabled. No event
	/// or a Free event preselects Premium, Premium preselects Gold, and anything else preselects
	/// Platinum.
	/// </summary>
	void OnEnable()
	{
		if (DriftClubManager.instance.joinedClub.club_event == null) 
		{	
			OnPremium();
		}
		else 
		{
			type = (int)DriftClubManager.instance.joinedClub.club_event.type;
			if ((int)DriftClubManager.instance.joinedClub.club_event.type == (int)DriftClubEventType.Free)
			{
				OnPremium();
			}
			else if (DriftClubManager.instance.joinedClub.club_event.type == DriftClubEventType.Premium)
			{
				OnGold();
			}
			else if (DriftClubManager.instance.joinedClub.club_event.type == DriftClubEventType.Gold)
			{
				OnPlatinum();
			}
			else 
			{
				OnPlatinum();
			}
		}
	}

	void OnFree()
	{
		id = string.Empty;
		Enable(free);
		LoadEventInfo(DriftClubEventType.Free);
	}

	void OnPremium()
	{
		id = InAppProducts.premiumEventInApp;
		Enable(premium);
		LoadEventInfo(DriftClubEventType.Premium);
	}

	void OnGold()
	{
		id = InAppProducts.goldEventInApp;
		Enable(gold);
		LoadEventInfo(DriftClubEventType.Gold);
	}

	void OnPlatinum()
	{
		id = InAppProducts.platinumEventInApp;
		Enable(platinum);
		LoadEventInfo(DriftClubEventType.Platinum);
	}

	/// <summary>
	/// Greys all four tabs first and then sets the chosen one back to the active image, so this
	/// order matters. The reward panel is matched by the tab's GameObject name, which must be
	/// exactly Free, Premium, Gold or Platinum.
	/// </summary>
	void Enable(GameObject go)
	{
		Disable(free);
		Disable(premium);
		Disable(gold);
		Disable(platinum);

		freeReward.SetActive(false);
		premiumReward.SetActive(false);
		goldReward.SetActive(false);
		platinumReward.SetActive(false);

		if (go .name == "Free")
		{
		    freeReward.SetActive(true);
		}
		else if (go.name == "Premium")
		{
			premiumReward.SetActive(true);
		}
		else if (go.name == "Gold")
		{
			goldReward.SetActive(true);
		}
		else if (go.name == "Platinum")
		{
			platinumReward.SetActive(true);
		}

		UITextureDynamic uiTexture =go.GetComponentInChildren<UITextureDynamic>();
		uiTexture.File = "buycar" ;
	}

	void Disable(GameObject go)
	{

		UITextureDynamic uiTexture = go.GetComponentInChildren<UITextureDynamic>() ;
		uiTexture.File = "buycar_d" ;

	}

	void BuyEvent()
	{
		// An empty id means the free tier, which needs no purchase.
		if (string.IsNullOrEmpty(id))
		{
			DriftClubEvent newEvent = new DriftClubEvent(){clubID = DriftClubManager.instance.ownedClub.club_info.ID ,
				title = "Free Event", description = string.Empty};
			   
			DriftClubManager.instance.CreateEvent(newEvent, null);
		}
		else 
		{
			CreateEvent.instance.buyEvent(id);
		}
	}

	void LoadEventInfo(DriftClubEventType type)
	{
		if(DriftClubManager.instance.joinedClub.club_event != null)
		{
			// Compares enum values as integers, so the tiers must be declared in order from Free
			// up to Platinum. For example, a current Gold event hides the button on the Premium
			// and Gold tabs.
			if((int)DriftClubManager.instance.joinedClub.club_event.type >= (int)type)
			{
				buyButton.SetActive(false) ;
			}
			
			else 
			{
				buyButton.SetActive(true) ;
			}
		}
		else 
		{
			buyButton.SetActive(true) ;
			buyButton.GetComponentInChildren<UILabelDynamic>().TextKey = "BUY";
			if((int)type == (int)DriftClubEventType.Free)
			{
				buyButton.GetComponentInChildren<UILabelDynamic>().TextKey = "Start";
			}

		}


		string img = string.Empty;

		if ((int)type == (int)DriftClubEventType.Free)
		{
			img = "free_event_info";
		}
		else if (type == DriftClubEventType.Premium)
		{
			img = "premium_event_info";
		}
		else if (type == DriftClubEventType.Gold)
		{
			img = "gold_event_info";
		}
		else if (type == DriftClubEventType.Platinum)
		{
			img = "platinum_event_info";
		}
	}
}
