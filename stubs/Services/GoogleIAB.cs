// Prime31 Google In-App Billing stand-in: answers unpaid. A purchase is cancelled on the next frame,
// unless a test has called GoogleIAB.SetPaidForTest for that sku. Nothing is contacted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
}

public static class GoogleIAB
{
	// Google Play's response code for a purchase the user cancelled.
	const int ResponseUserCanceled = 1;

	/// <summary>Asks to buy a sku: purchaseFailedEvent follows on the next frame, or purchaseSucceededEvent if a test paid for it.</summary>
	public static void purchaseProduct(string sku)
	{
		GoogleIABManager desk = GoogleIABManager.Desk();
		if (desk.paid.Contains(sku))
		{
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = sku;
			desk.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}
		else
		{
			desk.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " cancelled: billing is not available", ResponseUserCanceled));
		}
	}

	/// <summary>For tests only: from now on a purchase of this sku succeeds (until EngineLoop.Reset).</summary>
	public static void SetPaidForTest(string sku)
	{
		GoogleIABManager.Desk().paid.Add(sku);
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	// The billing state lives on one kept object, so EngineLoop.Reset (which destroys every object) forgets it.
	static GoogleIABManager desk;
	internal readonly HashSet<string> paid = new HashSet<string>();
	readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

	internal static GoogleIABManager Desk()
	{
		if (desk == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			desk = go.AddComponent<GoogleIABManager>();
		}
		return desk;
	}

	// Answers are given on the frame after the request, never inside the caller's own call.
	internal void Post(Action answer)
	{
		pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	void Update()
	{
		foreach (KeyValuePair<int, Action> answer in pending.ToArray())
		{
			if (answer.Key >= Time.frameCount)
				continue;
			pending.Remove(answer);
			answer.Value();
		}
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}

}
