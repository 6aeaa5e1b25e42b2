using System;
using System.Collections;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using Zalvitor;

// Cloud save against the server stand-in, driven as MainMenu drives it. .NET reads http_proxy once,
// at the first request of the process, so one server serves every test and the variable is set
// before the first WWW.
public class CloudTests : GameTest
{
	static readonly Lazy<GameServerStandIn> shared = new Lazy<GameServerStandIn>(() => {
		GameServerStandIn s = new GameServerStandIn();
		s.Start();
		Environment.SetEnvironmentVariable("http_proxy", s.ProxyUrl);
		Environment.SetEnvironmentVariable("no_proxy", null);
		Environment.SetEnvironmentVariable("NO_PROXY", null);
		return s;
	});

	/// <summary>
	/// A field initializer runs before the constructor body, so the server exists before
	/// InitializeGame.
	/// </summary>
	readonly GameServerStandIn server = shared.Value;
	readonly CloudService cloud;

	public CloudTests()
	{
		// Clears state left by the previous test. The tests set this to an HTTP status to make the
		// server fail, and to 0 to let it answer again.
		server.FailWithStatus = 0;
		server.Configuration = null;
		server.Data.Clear();
		InitializeGame();
		Assert.True(Game.Instance.SetupCloudService());
		cloud = Game.Instance.CloudService;
	}

	// MainMenu.SetupCloudService's check: networkConnectionChecked comes with args when online.
	bool CheckNetwork()
	{
		bool? online = null;
		// online stays null until the event fires, which is what RunUntil waits on.
		EventHandler handler = (s, a) => online = a != null;
		cloud.networkConnectionChecked += handler;
		cloud.CheckNetworkConnectionAsync();
		// Fails the test if the check has not ended within RunUntil's limit of 300.
		Assert.True(EngineHost.RunUntil(() => online.HasValue, 300));
		// Removed so that a later check's event does not run this handler too.
		cloud.networkConnectionChecked -= handler;
		return online.Value;
	}

	// MainMenu.ProcessAuthentication: the signed-in user's id, and a new player saved locally.
	void SignIn()
	{
		PlayGamesPlatform.Activate();
		// The stored user id is the one the local save file is named after, as id + "_wts.xml" in
		// the autosave test.
		Social.localUser.Authenticate(success => {
			Game.Instance.LatestUserInfo.UserId = Social.localUser.id;
			Game.Instance.LatestUserInfo.Username = Social.localUser.userName;
			Game.Instance.LatestUserInfo.Save();
		});
		Game.Instance.CreatePlayer();
		Game.Instance.Data.Player.dataChanged = true;
		Game.Instance.Data.DoNotAllowSave = false;
		Game.Instance.SaveGameData();
	}

	CloudService.GameDataArgs GetGameData()
	{
		// got stays null until gameDataReceived fires with its args.
		CloudService.GameDataArgs got = null;
		EventHandler<CloudService.GameDataArgs> handler = (s, a) => got = a;
		cloud.gameDataReceived += handler;
		// GetGameData is a coroutine, so it is started on the service and advanced by the engine
		// frames RunUntil runs.
		cloud.StartCoroutine(cloud.GetGameData());
		Assert.True(EngineHost.RunUntil(() => got != null, 300));
		cloud.gameDataReceived -= handler;
		return got;
	}

	// The sender of postGameDataCompleted: the service on success, null on an error.
	object PostGameData()
	{
		bool done = false;
		object sender = null;
		EventHandler handler = (s, a) => { done = true; sender = s; };
		cloud.postGameDataCompleted += handler;
		cloud.PostGameDataAsync();
		Assert.True(EngineHost.RunUntil(() => done, 300));
		cloud.postGameDataCompleted -= handler;
		return sender;
	}

	void GetGameConfiguration()
	{
		bool done = false;
		// Completion is observed by chaining a callback after the coroutine, not through an event.
		cloud.StartCoroutine(Then(cloud.GetGameConfiguration(), () => done = true));
		Assert.True(EngineHost.RunUntil(() => done, 300));
	}

	static IEnumerator Then(IEnumerator routine, Action done)
	{
		// done runs only after the nested routine has run to its end.
		yield return routine;
		done();
	}

	Player Parse(string data)
	{
		bool versionOk = false;
		// ParseData reports through versionOk whether the save's version was accepted; every parse
		// here requires it.
		Player player = Game.Instance.Data.ParseData(data, ref versionOk);
		Assert.True(versionOk);
		return player;
	}

	[Fact]
	public void SignedInPlayerPostsGameDataGetsItBackAndTheConfiguration()
	{
		// With status 503 the check fails and the state becomes EOffline. With 0 it succeeds.
		server.FailWithStatus = 503;
		Assert.False(CheckNetwork());
		Assert.Equal(CloudService.NetworkState.EOffline, cloud.currentNetworkState);
		server.FailWithStatus = 0;
		Assert.True(CheckNetwork());
		Assert.True(cloud.RemoteGameDataRequired());

		SignIn();
		Game.Instance.Player.AlterCoins(70);
		Game.Instance.Player.Day = 1;
		// Nothing kept for this id yet: MainMenu then posts the local save.
		CloudService.GameDataArgs got = GetGameData();
		Assert.True(got.success);
		// A successful answer with empty data means the server holds nothing for this id yet.
		Assert.Equal("", got.data);
		Assert.Same(cloud, PostGameData());

		got = GetGameData();
		Assert.True(got.success);
		Player player = Parse(got.data);
		Assert.Equal(Game.Instance.Player.Coins, player.Coins);
		Assert.Equal(1, player.Day);

		GameConfiguration before = Game.Instance.GameConfiguration;
		// The fetched configuration replaces the Game's object and is written to gameconfigs.xml
		// with these two values.
		server.SetConfiguration(120, 80);
		GetGameConfiguration();
		Assert.NotSame(before, Game.Instance.GameConfiguration);
		Assert.Contains("MaxSkillLevel=\"120\" MaxPowerLevel=\"80\"", File.ReadAllText(Path.Combine(DataPath, "gameconfigs.xml")));
	}

	[Fact]
	public void ServerErrorsFailTheRequestsAndOfflineNothingIsPosted()
	{
		Assert.True(CheckNetwork());
		SignIn();

		// With 500 both calls fail: the get reports no success and the post's sender is null.
		server.FailWithStatus = 500;
		CloudService.GameDataArgs got = GetGameData();
		Assert.False(got.success);
		Assert.Null(PostGameData());

		// The status is still 500 here, so the check leaves the service offline. Once it is
		// cleared, the post below sends nothing over 10 frames.
		Assert.False(CheckNetwork());
		server.FailWithStatus = 0;
		cloud.PostGameDataAsync();
		EngineHost.RunFrames(10);
		Assert.Empty(server.Data);

		// Back online after being offline: the cloud copy is wanted again.
		Assert.True(CheckNetwork());
		Assert.True(cloud.RemoteGameDataRequired());
	}

	[Fact]
	public void ConfigurationIsKeptWithoutAUsableAnswer()
	{
		GameConfiguration before = Game.Instance.GameConfiguration;
		string saved = File.ReadAllText(Path.Combine(DataPath, "gameconfigs.xml"));

		// Three answers that must leave both the object and the file untouched: no configuration
		// set, a bare "120", and a 503 with a valid configuration.
		GetGameConfiguration();
		server.Configuration = "120";
		GetGameConfiguration();
		server.SetConfiguration(120, 80);
		server.FailWithStatus = 503;
		GetGameConfiguration();

		Assert.Same(before, Game.Instance.GameConfiguration);
		Assert.Equal(saved, File.ReadAllText(Path.Combine(DataPath, "gameconfigs.xml")));
	}

	[Fact]
	public void AutosaveSavesAndPostsEachInterval()
	{
		Assert.True(CheckNetwork());
		SignIn();
		string id = Social.localUser.id;
		string local = Path.Combine(DataPath, id + "_wts.xml");
		// Deleted so that its reappearance shows the autosave wrote it.
		File.Delete(local);
		EngineHost.DeltaTime = 1f;

		cloud.StartAutoSaveTimer();
		// At DeltaTime 1, 59 frames are 59 seconds: no file and no post yet. Both appear within
		// the next 5 frames.
		EngineHost.RunFrames(59);
		Assert.False(File.Exists(local));
		Assert.Empty(server.Data);
		Assert.True(EngineHost.RunUntil(() => server.Data.ContainsKey(id), 5));
		Assert.True(File.Exists(local));

		// The timer starts again once the post is done.
		int coins = Game.Instance.Player.Coins;
		Game.Instance.Player.AlterCoins(5);
		// The timer restarted when the post finished, so 55 seconds later the server still has the
		// old coins. The +5 arrives within 10 more.
		EngineHost.RunFrames(55);
		Assert.Equal(coins, Parse(server.Data[id]).Coins);
		Assert.True(EngineHost.RunUntil(() => Parse(server.Data[id]).Coins == coins + 5, 10));

		// Offline nothing is posted, and the local save goes on at each interval.
		cloud.currentNetworkState = CloudService.NetworkState.EOffline;
		for (int i = 0; i < 2; i++)
		{
			File.Delete(local);
			Game.Instance.Player.AlterCoins(5);
			Assert.True(EngineHost.RunUntil(() => File.Exists(local), 61));
		}
		// The server copy stays at coins + 5, though offline the local save gained 10 more.
		Assert.Equal(coins + 5, Parse(server.Data[id]).Coins);
	}
}
