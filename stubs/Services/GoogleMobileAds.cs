// Google Mobile Ads stand-in (GoogleMobileAds.Api): the ad position the game passes to its own AdManager; no ad is shown.
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}
}
