using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine and the stand-ins are static, as Unity is: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine, a fresh Game and an empty persistent data folder.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;

	protected GameTest()
	{
		DataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
		Relaunch();
		UnityEngine.Social.Active = null;
		GooglePlayGames.PlayGamesPlatform.Instance.Reset();
		UnityEngine.Purchasing.StoreStandIn.Reset();
		NotificationService.Reset();
		GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
	}

	// A new launch of the app on the same device: fresh engine and Game, same persistent data.
	protected void Relaunch()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = DataPath;
		typeof(Zalvitor.Game).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// What the menu's scene holds when the game is initialized: the AdManager object, then Game.Initialize.
	protected static AdManager InitializeGame()
	{
		GameObject adManager = new GameObject();
		adManager.name = "AdManager";
		AdManager ads = adManager.AddComponent<AdManager>();
		Zalvitor.Game.Instance.Initialize();
		return ads;
	}

	public void Dispose()
	{
		Assert.Empty(EngineHost.Errors);
		Directory.Delete(DataPath, true);
	}
}
