// Stand-in for the Google Mobile Ads plugin's interstitial: it loads a blank ad, or fails a load the host side asks to fail, and "shows" it at once.
using System;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		/// <summary>Host side: how many times an ad was shown, over all interstitials.</summary>
		public static int ShowCount;

		/// <summary>Host side: the next load, only that one, fails instead of loading.</summary>
		public static bool FailNextLoad;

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
			if (FailNextLoad) {
				FailNextLoad = false;
				if (OnAdFailedToLoad != null)
					OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
				return;
			}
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

	// A failed load, as FailNextLoad asks for; the blank ad gives no message.
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; }
	}
}
