/*
 * Wires the store's static purchase events to this screen for as long as it exists. buyEvent
 * remembers one pending product and starts its purchase; the success handler maps that product to
 * a tier, sets the matching bought flag, then asks DriftClubManager to create or upgrade the owned
 * club's event.
 */
using UnityEngine;

/// <summary>
/// The club event screen: buys an event tier through the store and, once the store reports it
/// paid, creates the owned club's event of that tier, or upgrades the event it has.
/// </summary>
public class CreateEvent : MonoBehaviour
{
	static CreateEvent _instance;
	public static CreateEvent instance
	{
		get
		{
			// Falls back to a scene search when Awake has not run yet or the last instance was
			// destroyed.
			if (_instance == null)
				_instance = FindObjectOfType(typeof(CreateEvent)) as CreateEvent;
			return _instance;
		}
	}

	string pendingSku;

	void Awake()
	{
		_instance = this;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
	}

	void OnDestroy()
	{
		// Static events keep their handlers, so they must be removed here.
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
	}

	public void buyEvent(string sku)
	{
		pendingSku = sku;
		GoogleIAB.purchaseProduct(sku);
	}

	void purchaseSucceeded(GooglePurchase purchase)
	{
		// Only the last product asked for counts; a second buyEvent replaces the first, and
		// nothing matches once pendingSku is null.
		if (purchase.productId != pendingSku)
			return;
		pendingSku = null;
		DriftClubEventType type;
		if (purchase.productId == InAppProducts.premiumEventInApp)
		{
			type = DriftClubEventType.Premium;
			DriftClubManager.boughtEventPremium = true;
		}
		else if (purchase.productId == InAppProducts.goldEventInApp)
		{
			type = DriftClubEventType.Gold;
			DriftClubManager.boughtEventGold = true;
		}
		else
		{
			// Any product that is neither premium nor gold is taken as Platinum.
			type = DriftClubEventType.Platinum;
			DriftClubManager.boughtEventPlatinum = true;
		}

		DriftClubManager clubs = DriftClubManager.instance;
		// The bought flag stays set even when there is no owned club to give the event to.
		if (clubs == null || clubs.ownedClub == null)
			return;
		DriftClubEvent clubEvent = new DriftClubEvent();
		clubEvent.clubID = clubs.ownedClub.club_info.ID;
		clubEvent.type = type;
		clubEvent.title = type + " Event";
		clubEvent.description = string.Empty;
		if (clubs.ownedClub.club_event == null)
			clubs.CreateEvent(clubEvent, null);
		else
		{
			// An upgrade reuses the current event's ID.
			clubEvent.ID = clubs.ownedClub.club_event.ID;
			clubs.UpgradeEvent(clubEvent, null);
		}
	}

	void purchaseFailed(string error, int response)
	{
		Debug.Log("purchase of " + pendingSku + " failed: " + error);
		pendingSku = null;
	}
}
