using UnityEngine;

/// <summary>
/// Buys the game's unlocks (a drift club, the soccer arena) through the store. An unlock is given
/// only when the store reports the purchase done; then the waiting screens are told. The soccer
/// arena stays unlocked in the saved game.
/// </summary>
public class ToggleUnlockButton : MonoBehaviour
{
	public static ToggleUnlockButton Instance;

	public delegate void _OnInAppVerificationComplete();
	public static event _OnInAppVerificationComplete OnInAppVerificationComplete;

	public static bool SoccerArena
	{
		get { return EncryptedPlayerPrefs.GetInt(InAppProducts.SoccerArenaInApp, 0) == 1; }
	}

	string pendingSku;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
	}

	void OnDisable()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
	}

	public void OnClubBuy()
	{
		Buy(InAppProducts.clubInApp);
	}

	public void OnArenaBuy(string sku)
	{
		Buy(sku);
	}

	void Buy(string sku)
	{
		pendingSku = sku;
		GoogleIAB.purchaseProduct(sku);
	}

	void purchaseSucceeded(GooglePurchase purchase)
	{
		if (purchase.productId != pendingSku)
			return;
		pendingSku = null;
		if (purchase.productId == InAppProducts.clubInApp)
			DriftClubManager.boughtClub = true;
		else
			EncryptedPlayerPrefs.SetInt(purchase.productId, 1);
		if (OnInAppVerificationComplete != null)
			OnInAppVerificationComplete();
	}

	void purchaseFailed(string error, int response)
	{
		Debug.Log("purchase of " + pendingSku + " failed: " + error);
		pendingSku = null;
	}
}
