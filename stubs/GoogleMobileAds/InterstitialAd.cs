// Stand-in for the Google Mobile Ads plugin's interstitial: it loads a blank ad and "shows" it at once.
using System;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		/// <summary>Host side: how many times an ad was shown, over all interstitials.</summary>
		public static int ShowCount;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		bool loaded;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>Only a loaded ad shows; it opens, closes at once and is then used up.</summary>
		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			ShowCount++;
			if (OnAdOpening != null)
				OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null)
				OnAdClosed(this, EventArgs.Empty);
		}
	}

	// The blank ad always loads: nothing raises OnAdFailedToLoad.
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; }
	}
}
