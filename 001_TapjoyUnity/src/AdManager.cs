using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The game's ad calls: a full-screen ad when a game starts or ends, the video playlist, and one
/// banner at a time (top or bottom). The ad networks load nothing here, so no banner is ever
/// available and each full-screen ad asked for is reported closed at once, unseen.
/// </summary>
public class AdManager : MonoBehaviour
{
	// Banners loaded by the ad network, by position; none load from the stand-ins.
	static readonly System.Collections.Generic.List<AdPosition> loadedBanners = new System.Collections.Generic.List<AdPosition>();
	static AdPosition? shownBanner;

	public static bool IsBannerAdAvailable(AdPosition position)
	{
		return loadedBanners.Contains(position);
	}

	/// <summary>The inbox banner shows only while no other banner is up.</summary>
	public static bool ShouldShowPMBannerAds()
	{
		return shownBanner == null;
	}

	public static void ShowBannerAd(AdPosition position)
	{
		if (!IsBannerAdAvailable(position))
		{
			Debug.Log("No banner ad loaded at " + position);
			return;
		}
		shownBanner = position;
	}

	public static void ShowPMBannerAd(AdPosition position)
	{
		if (ShouldShowPMBannerAds())
			ShowBannerAd(position);
	}

	public static void DestroyBannerAd()
	{
		shownBanner = null;
	}

	public static void ShowPlayGameAd()
	{
		ShowFullScreenAd("play game");
	}

	public static void ShowGameExitAd()
	{
		ShowFullScreenAd("game exit");
	}

	public static void ShowAdPlaylist()
	{
		ShowFullScreenAd("playlist");
	}

	static void ShowFullScreenAd(string placement)
	{
		// Nothing to show: the ad closes before it opens, so the game carries on.
		Debug.Log("Ad " + placement + ": not available, closed");
	}
}
