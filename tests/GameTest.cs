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
		EngineHost.Reset();
		DataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
		EngineHost.PersistentDataPath = DataPath;
		typeof(Zalvitor.Game).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		UnityEngine.Social.Active = null;
		GooglePlayGames.PlayGamesPlatform.Instance.Reset();
		UnityEngine.Purchasing.StoreStandIn.Reset();
		NotificationService.Reset();
		GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
	}

	public void Dispose()
	{
		Assert.Empty(EngineHost.Errors);
		Directory.Delete(DataPath, true);
	}
}
