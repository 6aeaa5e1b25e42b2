using GameAnalyticsSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalvitor;

// AdManager's interstitial, gift videos and purchase ads on the ads stand-in, one frame a second.
public class AdTests : GameTest
{
	readonly AdManager ads;
	readonly Player player;

	public AdTests()
	{
		ads = InitializeGame();
		Game.Instance.SetupCloudService();
		Game.Instance.CreatePlayer();
		Game.Instance.Data.DoNotAllowSave = false;
		player = Game.Instance.Player;
		EngineHost.DeltaTime = 1f;
	}

	// What CloudService's network check sets.
	static void SetOnline(bool online)
	{
		Game.Instance.CloudService.currentNetworkState = online ? CloudService.NetworkState.EOnline : CloudService.NetworkState.EOffline;
	}

	[Fact]
	public void InterstitialIsShownOnceItsDelayHasRunOut()
	{
		SetOnline(true);
		ads.Initialize();
		int shown = InterstitialAd.ShowCount;

		EngineHost.RunFrames(AdManager.AD_DELAY_DURATION - 1);
		ads.RequestFullScreenAd();
		Assert.Equal(shown, InterstitialAd.ShowCount);

		EngineHost.Frame();
		ads.RequestFullScreenAd();
		Assert.Equal(shown + 1, InterstitialAd.ShowCount);
		Assert.Contains("FullScreenAdShown", GameAnalytics.SentEvents);

		// Once it has closed, the next ad is loaded and the delay starts over.
		EngineHost.Frame();
		ads.RequestFullScreenAd();
		Assert.Equal(shown + 1, InterstitialAd.ShowCount);
		Assert.Equal(AdManager.AD_DELAY_DURATION, player.AdDelayTimer);
	}

	[Fact]
	public void InterstitialWaitsForTheGameOnlineWithAdsOn()
	{
		// Offline no ad is requested, but the delay runs out all the same.
		ads.Initialize();
		EngineHost.RunFrames(AdManager.AD_DELAY_DURATION);
		int shown = InterstitialAd.ShowCount;
		ads.RequestFullScreenAd();
		Assert.Equal(shown, InterstitialAd.ShowCount);

		SetOnline(true);
		player.AdsDisabled = true;
		ads.RequestFullScreenAd();
		Assert.Equal(shown, InterstitialAd.ShowCount);

		// The first call online requests the ad that was skipped offline; the next shows it.
		player.AdsDisabled = false;
		ads.RequestFullScreenAd();
		Assert.Equal(shown, InterstitialAd.ShowCount);
		ads.RequestFullScreenAd();
		Assert.Equal(shown + 1, InterstitialAd.ShowCount);
	}

	[Fact]
	public void InterstitialThatFailedToLoadIsRequestedAgain()
	{
		SetOnline(true);
		InterstitialAd.FailNextLoad = true;
		ads.Initialize();
		int shown = InterstitialAd.ShowCount;

		// Once the delay has run out, the first call requests a new ad and the next shows it.
		EngineHost.RunFrames(AdManager.AD_DELAY_DURATION);
		ads.RequestFullScreenAd();
		ads.RequestFullScreenAd();
		Assert.Equal(shown + 1, InterstitialAd.ShowCount);
	}

	[Fact]
	public void GiftVideosComeWhenTheirTimerRunsOut()
	{
		// The HUD's gift button, last left disabled.
		GameObject hud = new GameObject { name = "HUD" };
		GameObject canvas = new GameObject { name = "Canvas" };
		GameObject training = new GameObject { name = "Training" };
		GameObject giftButton = new GameObject { name = "GiftButton" };
		canvas.transform.parent = hud.transform;
		training.transform.parent = canvas.transform;
		giftButton.transform.parent = training.transform;
		Button button = giftButton.AddComponent<Button>();
		button.interactable = false;

		SetOnline(true);
		player.GiftDelayTimer = 3;
		ads.Initialize();
		EngineHost.RunFrames(2);
		Assert.Equal(0, player.VideosToWatch);

		// The gift video loads when the wait is over, but its button waits for training to allow it.
		EngineHost.RunFrames(2);
		Assert.InRange(player.VideosToWatch, 2, 4);
		Assert.False(button.interactable);
		ads.GiftAdsAllowed = true;
		EngineHost.Frame();
		Assert.True(giftButton.activeSelf);
		Assert.True(button.interactable);

		// After the last video's gift (GiftAwardedFrame's close) the long wait starts again.
		player.VideosToWatch = 0;
		ads.HandlePostGiftAwardActions();
		Assert.Equal(AdManager.GIFT_DELAY_DURATION, player.GiftDelayTimer);
		EngineHost.Frame();
		Assert.Equal(AdManager.GIFT_DELAY_DURATION - 1, player.GiftDelayTimer);
	}

	[Fact]
	public void PurchaseAdLoadsOnlineAndEachOneWatchedIsReported()
	{
		ads.RequestPurchaseAd();
		Assert.False(ads.PurchaseAdAvailability());

		SetOnline(true);
		int loaded = 0, closed = 0;
		ads.purchaseAdLoadedListener += (s, e) => loaded++;
		ads.purchaseAdClosedListener += (s, e) => closed++;
		ads.RequestPurchaseAd();
		Assert.True(ads.PurchaseAdAvailability());
		EngineHost.Frame();
		Assert.Equal(1, loaded);

		int shown = InterstitialAd.ShowCount;
		ads.ShowPurchaseAd();
		Assert.Equal(shown + 1, InterstitialAd.ShowCount);
		Assert.False(ads.PurchaseAdAvailability());

		// PurchaseItemPopup counts each close, and the next ad is loaded at once.
		EngineHost.Frame();
		Assert.Equal(1, closed);
		Assert.True(ads.PurchaseAdAvailability());
		EngineHost.Frame();
		Assert.Equal(2, loaded);
		Assert.Equal(1, closed);
	}

	[Fact]
	public void AdsToBuyAnItemAreRefilledOnlyOnceUsedUp()
	{
		ItemListDefinition bottle = Game.Instance.GetItemByName("Water bottle");
		Assert.Equal(2 * bottle.PriceInCash, bottle.NumberOfAdsToWatchToPurchase);

		bottle.NumberOfAdsToWatchToPurchase = 1;
		player.ResetPurchaseAds();
		Assert.Equal(1, bottle.NumberOfAdsToWatchToPurchase);

		bottle.NumberOfAdsToWatchToPurchase = 0;
		player.ResetPurchaseAds();
		Assert.Equal(2 * bottle.PriceInCash, bottle.NumberOfAdsToWatchToPurchase);
	}
}
