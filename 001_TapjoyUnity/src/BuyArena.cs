using UnityEngine;

/// <summary>
/// The soccer arena's buy button: buys the arena through the store and, once the purchase is
/// verified, tells the screens waiting for it (they check ToggleUnlockButton.SoccerArena).
/// </summary>
public class BuyArena : MonoBehaviour
{
	public delegate void _OnBuyArenaCallback();
	public static event _OnBuyArenaCallback OnBuyArenaCallback;

	void OnClick()
	{
		ToggleUnlockButton.OnInAppVerificationComplete -= Bought;
		ToggleUnlockButton.OnInAppVerificationComplete += Bought;
		ToggleUnlockButton.Instance.OnArenaBuy(InAppProducts.SoccerArenaInApp);
	}

	static void Bought()
	{
		ToggleUnlockButton.OnInAppVerificationComplete -= Bought;
		if (OnBuyArenaCallback != null)
			OnBuyArenaCallback();
	}
}
