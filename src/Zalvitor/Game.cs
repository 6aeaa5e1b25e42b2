/*
 * Holds the game's process-wide state in a lazily created singleton: managers, the scene list,
 * item categories, saved data and the registry of added objects. Initialize runs once per null
 * field, loading config and user info and, on first call, creating GameData, IAP, the scenes
 * (parsed from an XML resource, then items loaded, then unlock levels computed and validated) and
 * the ad manager. Objects registered in AddedObjects are walked by the enable/disable methods to
 * switch launcher and mower logic and task glows. Scene starts set flags and then hand control to
 * MainLogic's base-load mode, while shared objects survive scene loads through DontDestroyOnLoad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;

namespace Zalvitor
{
	/// <summary>
	/// The constructor is private, so the only instance is the one Instance creates on first
	/// access.
	/// </summary>
	public class Game
	{
		public bool ShowWelcomeBackDialog = false;
		private ProgressTracker progressTracker = null;
		private Inventory inventory = null;    
		private ItemMenu itemMenu = null;
		public GameConfiguration GameConfiguration = null;
		public LatestUserInfo LatestUserInfo = null;
		public IAPManager IAPManager = null;
		public Calendar Calendar = null;
		public bool MiniGamesMode = false;
		private GameObject playerGameObject;
		/// <summary>
		/// These start flags are set before MainLogic.EnableBaseLoadMode is called, so code running
		/// after the base loads can tell which mode was requested.
		/// </summary>
		public bool startGameAfterBaseLoaded = false;
		public bool startMiniGameAfterBaseLoaded = false;
		public bool startTutorialAfterBaseLoaded = false;
		public GameObject drillObject = null;
		public string MiniGameGoalPrefab = "goal";
		private List<Scene> scenes = null;
		public PopupManager PopupManager = null;
		/// <summary>
		/// Index into scenes for the scene to load; LoadScene treats -1 as no scene.
		/// </summary>
		private int activeSceneIndex = 0;
		/// <summary>
		/// One slot per QualityLevel.Level, indexed by the enum cast to int; a slot stays null when
		/// no Unity quality setting carries its name.
		/// </summary>
		QualityLevel[] qualityLevels = new QualityLevel[3];
		public bool ApplicationStarted = true;
		
		/// <summary>
		/// Creates every manager except the ad manager, which Initialize takes from a scene object.
		/// </summary>
		private Game ()
		{
			progressTracker = new ProgressTracker ();
			achievementManager = new AchievementManager ();
			leaderboardManager = new LeaderboardManager ();
			notificationManager = new NotificationManager ();
			inventory = new Inventory ();
			itemMenu = new ItemMenu ();
			// Unity ignores targetFrameRate while vSync is on, so vSync is switched off for the 30
			// fps cap to take effect.
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 30;
			string[] qualityNames = QualitySettings.names;
			// Records which Unity quality index carries each of the names Low, Med and High; e.g.
			// names {"Low","Med","High"} fill slots ELow, EMed, EHigh with indices 0, 1, 2.
			for (int i = 0; i < qualityNames.Length; i++){
				if (qualityNames[i] == "Low"){
					QualityLevel ql = new QualityLevel();
					ql.unityQualityLevelIndex = i;
					qualityLevels[(int)QualityLevel.Level.ELow] = ql;
				}else if (qualityNames[i] == "Med"){
					QualityLevel ql = new QualityLevel();
					ql.unityQualityLevelIndex = i;
					qualityLevels[(int)QualityLevel.Level.EMed] = ql;
				}else if (qualityNames[i] == "High"){
					QualityLevel ql = new QualityLevel();
					ql.unityQualityLevelIndex = i;
					qualityLevels[(int)QualityLevel.Level.EHigh] = ql;
				}
			}
		}

		/// <summary>
		/// Takes a QualityLevel.Level as int and maps it to the Unity index found in the
		/// constructor, so the project's quality names may be in any order.
		/// </summary>
		public void ApplyQualityLevel(int qualityLevel){
			QualitySettings.SetQualityLevel(qualityLevels[qualityLevel].unityQualityLevelIndex);
		}

		public GameObject PlayerGameObject {
			get{
				// Unity's null check is also true for a destroyed object, so a destroyed character
				// is looked up or created again.
				if (playerGameObject == null)
				{
					playerGameObject = GameObject.Find("Character");
					if (playerGameObject == null)
					{
						// Instantiate names the copy with a clone suffix; renaming it lets the
						// Find above locate it on later calls.
						playerGameObject = GameObject.Instantiate(Resources.Load("Character")) as GameObject;
						playerGameObject.name = "Character";
					}
					
					GameObject.DontDestroyOnLoad(playerGameObject);
				}
				return playerGameObject;
			}
			private set{}
		}
		
		/// <summary>
		/// The drill object is kept alive across the scene load so the mini game can use it once
		/// the base has loaded.
		/// </summary>
		public void StartMiniGame (GameObject drillObject)
		{
			this.drillObject = drillObject;
			GameObject.DontDestroyOnLoad (drillObject);
			startMiniGameAfterBaseLoaded = true;
			GameObject mainGameLogic = GameObject.Find("MainGameLogic");
			
			MainLogic mainLogic = mainGameLogic.GetComponent<MainLogic>();
			
			mainLogic.EnableBaseLoadMode();
		}
		
		/// <summary>
		/// Replaces the drill with a fresh instance of its prefab; only ballQuantity is copied
		/// over, all other state of the old Drill goes with the destroyed object.
		/// </summary>
		public void ResetDrillObject ()
		{
			Drill drill = drillObject.GetComponent<Drill> ();
			GameObject resultantDrill = GameObject.Instantiate (Resources.Load (drill.prefab)) as GameObject;
			Drill resultDrill = resultantDrill.GetComponent<Drill> ();
			resultDrill.ballQuantity = drill.ballQuantity;
			GameObject.Destroy (drillObject);
			drillObject = resultantDrill;
		}
		
		/// <summary>
		/// A tutorial start forces scene 0 and skips the auto-save timer; a normal start begins
		/// auto-saving, then both set the flags and enter base-load mode.
		/// </summary>
		public void StartPlayground (bool tutorial)
		{
			if (Instance.CloudService != null)
			{
				Instance.CloudService.StopNetworkCheckTimer();
			}
			
			if (tutorial)
			{
				Instance.ActiveSceneIndex = 0;
			}
			else
			{
				Instance.CloudService.StartAutoSaveTimer();
			}
			startTutorialAfterBaseLoaded = tutorial; 
			startGameAfterBaseLoaded = true;
			
			GameObject mainGameLogic = GameObject.Find("MainGameLogic");
			
			MainLogic mainLogic = mainGameLogic.GetComponent<MainLogic>();
			
			mainLogic.EnableBaseLoadMode();
		}
		
		/// <summary>
		/// Scene the player has reached (Player.CurrentSceneIndex); ActiveScene below is the one
		/// selected for loading and may differ.
		/// </summary>
		public Scene CurrentScene {
			get { return scenes[Player.CurrentSceneIndex]; }
			private set {}
		}
		
		public Scene ActiveScene {
			// Null until CreateScenes has filled a non-empty list.
			get { return scenes != null && scenes.Any() ? scenes[activeSceneIndex]: null; }
		}
		
		public int ActiveSceneIndex {
			get { return activeSceneIndex; }
			set { activeSceneIndex = value; }
		}
		
		public Scene GetScene (int index)
		{
			return scenes[index];
		}
		
		public int GetSceneIndex (Scene scene)
		{
			return scenes.IndexOf(scene);
		}
		
		public int GetNumberOfScenes ()
		{
			return scenes.Count;
		}

		public static Game Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Game();
				}
				return instance;
			}
		}

		private static Game instance = null;

		SoundHandler soundHandler = null;

		/// <summary>
		/// Same find-or-instantiate pattern as PlayerGameObject; the found or created handler is
		/// kept across scene loads.
		/// </summary>
		public SoundHandler SoundHandler {
			get {
				if (soundHandler == null) {
					GameObject soundHandlerGameObject = GameObject.Find ("SoundHandler");
					if (soundHandlerGameObject == null) {
						soundHandlerGameObject = GameObject.Instantiate (Resources.Load ("SoundHandler")) as GameObject;
						soundHandlerGameObject.name = "SoundHandler";
						soundHandler = soundHandlerGameObject.GetComponent<SoundHandler> ();
					}
					soundHandler = soundHandlerGameObject.GetComponent<SoundHandler> ();
					GameObject.DontDestroyOnLoad (soundHandler);
				}
				return soundHandler;
			}
		}

		BalloonReminder balloonReminder = null;
		public BalloonReminder BalloonReminder {
			get {
				if (balloonReminder == null) {
					// Cached on first use; requires an object named BubbleControl in the loaded
					// scene.
					balloonReminder = GameObject.Find ("BubbleControl").GetComponent<BalloonReminder> ();
				}
				return balloonReminder;
			}
		}
		
		AchievementManager achievementManager = null;
		
		public AchievementManager AchievementManager {
			get { return achievementManager; }
			private set {}
		}
		
		LeaderboardManager leaderboardManager = null;
		
		public LeaderboardManager LeaderboardManager {
			get { return leaderboardManager; }
			private set {}
		}
		
		NotificationManager notificationManager = null;
		
		public NotificationManager NotificationManager {
			get { return notificationManager; }
			private set {}
		}
		
		AdManager adManager = null;
		
		public AdManager AdManager {
			get { return adManager; }
			private set {}
		}
		
		/// <summary>
		/// Forwards to Data, so it is only usable after Initialize or another caller has set Data.
		/// </summary>
		public Player Player {
			get { 
				return Data.Player;
			}
			private set {}
		}
		
		public GameData Data {
			get; set;
		}
		
		public IEnumerable<Category> Categories;
		public Dictionary<string, Category> CategoryMap = new Dictionary<string, Category>();
		
		public Category GetCategory (Category.Type type)
		{
			return Categories
				.Where(x => x.GetType() == type)
				.FirstOrDefault();
		}
		
		public void LoadInventoryScene ()
		{
			Application.LoadLevelAdditive("inventory");
		}

		public void LoadCalendarScene ()
		{
			Application.LoadLevelAdditive("calendar");
		}

		public CloudService CloudService = null;
		/// <summary>
		/// Returns true only when this call created the cloud service; later calls leave the
		/// existing one and return false.
		/// </summary>
		public bool SetupCloudService ()
		{
			if (CloudService == null) {
				GameObject tempCloudService = GameObject.Instantiate (Resources.Load ("CloudService")) as GameObject;
				GameObject.DontDestroyOnLoad (tempCloudService);
				CloudService = tempCloudService.GetComponent<CloudService> ();
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// Objects queued for deferred destruction; DestroyObjects destroys and empties them.
		/// </summary>
		List<GameObject> objectsToBeDestroyed = new List<GameObject> ();
		
		public void AddObjectToBeDestroyed (GameObject obj)
		{
			objectsToBeDestroyed.Add (obj);
		}
		
		/// <summary>
		/// Key and value are the same object (see AddToAddedObjects); adding an object twice
		/// throws.
		/// </summary>
		public Dictionary<GameObject, GameObject> AddedObjects = new Dictionary<GameObject, GameObject>();

		/// <summary>
		/// For each registered object: enables and initializes a ball launcher, enables a mower,
		/// and turns on glow when its item matches a tracked task. Every registered object must
		/// carry ObjectData.
		/// </summary>
		public void EnableLogicScripts ()
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				BallLauncherLogic ballLauncherLogic = kvp.Value.GetComponent<BallLauncherLogic> ();
				if (ballLauncherLogic != null) {
					ballLauncherLogic.enabled = true;
					ballLauncherLogic.Initialize ();
				}
				LawnMoverLogic lawnMoverLogic = kvp.Value.GetComponent<LawnMoverLogic> ();
				if (lawnMoverLogic != null) {
					lawnMoverLogic.Enable();
				}
				ObjectData objectData = kvp.Value.GetComponent<ObjectData> ();
				if (objectData.glow) {
					foreach (Task task in Instance.ProgressTracker.tasks) {
						if (objectData.Item == task.Item) {
							// With no glow targets listed, the object itself is made to glow.
							if (objectData.GlowObjects.Count == 0){
								objectData.GlowObjects = new List<GameObject>{kvp.Value};
							}
							foreach (GameObject glowObject in objectData.GlowObjects){
								if (glowObject != null){
									// turn on glow
									shaderGlow shaderglow = Util.GetActiveAndEnabledComponentInChildren<shaderGlow>(glowObject);
									if (shaderglow == null)
									{
										shaderglow = glowObject.AddComponent<shaderGlow>();
										Util.SetupGlow(shaderglow);//do LAST
									}
									Util.TurnGlowOn(shaderglow);
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Called when a task finishes: switches off glow on every registered object whose item is
		/// that task's item.
		/// </summary>
		public void UpdateGlowObjects (Task completedTask)
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				
				ObjectData objectData = kvp.Value.GetComponent<ObjectData> ();
				if (objectData.glow && objectData.Item == completedTask.Item) {
					IEnumerable<GameObject> glowObjects = objectData.GlowObjects;
					foreach (GameObject glowObject in glowObjects){
						if (glowObject != null){
							// turn off glow
							shaderGlow shaderglow = Util.GetActiveAndEnabledComponentInChildren<shaderGlow>(glowObject);
							if (shaderglow != null)
							{
								Util.TurnGlowOff(shaderglow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Challenge variant: finds launchers and mowers across loaded scenes rather than in
		/// AddedObjects.
		/// </summary>
		public void EnableLogicScriptsInChallenge ()
		{
			BallLauncherLogic[] arr = Object.FindObjectsOfType<BallLauncherLogic>();
			foreach (BallLauncherLogic ball in arr) {
				ball.enabled = true;
				ball.Initialize ();
			}
			
			LawnMoverLogic[] mowerarr = Object.FindObjectsOfType<LawnMoverLogic>();
			foreach (LawnMoverLogic mower in mowerarr) {
				mower.Enable();
			}
		}
		
		/// <summary>
		/// Mirrors EnableLogicScripts: destroys launcher logic, disables mowers and switches off
		/// glow for items that still have a tracked task.
		/// </summary>
		public void DisableLogicScripts ()
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				BallLauncherLogic ballLauncherLogic = kvp.Value.GetComponent<BallLauncherLogic> ();
				if (ballLauncherLogic != null) {
					ballLauncherLogic.enabled = false;
					ballLauncherLogic.Destroy ();
				}
				LawnMoverLogic lawnMoverLogic = kvp.Value.GetComponent<LawnMoverLogic>();
				if (lawnMoverLogic != null)
				{
					lawnMoverLogic.Disable();
				}
				ObjectData objectData = kvp.Value.GetComponent<ObjectData> ();
				if (objectData.glow) {
					foreach (Task task in Instance.ProgressTracker.tasks) {
						if (objectData.Item == task.Item) {
							IEnumerable<GameObject> glowObjects = objectData.GlowObjects;
							foreach (GameObject glowObject in glowObjects){
								if (glowObject!=null){
									// turn off glow
									shaderGlow shaderglow = Util.GetActiveAndEnabledComponentInChildren<shaderGlow>(glowObject);
									if (shaderglow != null)
									{
										Util.TurnGlowOff(shaderglow);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Unlike DisableLogicScripts, turns glow off on every glow-flagged ObjectData found,
		/// whether or not a task refers to its item.
		/// </summary>
		public void DisableLogicScriptsInChallenge ()
		{
			BallLauncherLogic[] arr = Object.FindObjectsOfType<BallLauncherLogic>();
			foreach (BallLauncherLogic ball in arr) {
				ball.enabled = false;
				ball.Destroy ();
			}
			LawnMoverLogic[] mowerarr = Object.FindObjectsOfType<LawnMoverLogic>();
			foreach (LawnMoverLogic mower in mowerarr) {
				mower.Disable();
			}
			
			ObjectData[] objectArr = Object.FindObjectsOfType<ObjectData>();
			foreach (ObjectData objectData in objectArr) {
				if (objectData.glow){
					IEnumerable<GameObject> glowObjects = objectData.GlowObjects;
					foreach (GameObject glowObject in glowObjects){
						if (glowObject != null){
							// turn off glow
							shaderGlow shaderglow = Util.GetActiveAndEnabledComponentInChildren<shaderGlow>(glowObject);
							if (shaderglow != null)
							{
								Util.TurnGlowOff(shaderglow);
							}
						}
					}
				}
			}
		}
		
		public void SetSoundDefsEnabled (bool enabled)
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				SoundDefs soundDef = kvp.Value.GetComponent<SoundDefs> ();
				if (soundDef != null) {
					soundDef.enabled = enabled;
				}
			}
		}

		public void DestroyObjects ()
		{
			// Entries already destroyed compare equal to null and are skipped; the list is cleared
			// afterwards so each object is queued once.
			foreach (GameObject obj in objectsToBeDestroyed) {
				if (obj != null) {
					Object.Destroy (obj);
				}
			}
			objectsToBeDestroyed.Clear ();
		}

		/// <summary>
		/// Loads additively, keeping the base scene; mini-game mode always loads playground_4
		/// instead of the active scene.
		/// </summary>
		public void LoadScene ()
		{
			if (!MiniGamesMode) {
				if (Instance.ActiveSceneIndex != -1) {
					UnityEngine.SceneManagement.SceneManager.LoadScene ((scenes[Instance.ActiveSceneIndex]).UnityScene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
				}
			} else {
				Application.LoadLevelAdditive ("playground_4");
			}
		}
		
		/// <summary>
		/// Advances progress by one scene, e.g. CurrentSceneIndex 2 of 4 scenes becomes 3, with day
		/// reset to 0, calendar repopulated and data saved; at index 3, 4 is not below 4 and
		/// nothing changes.
		/// </summary>
		public void UnlockNextScene ()
		{
			int nextSceneIndex = Player.CurrentSceneIndex + 1;
			if (nextSceneIndex < scenes.Count) {
				Scene nextScene = scenes [nextSceneIndex];
				nextScene.UnlockItems ();
				Player.CurrentSceneIndex = nextSceneIndex;
				Instance.ActiveSceneIndex = nextSceneIndex;
				Instance.Player.Day = 0;
				Instance.Calendar.RequestPopulate ();
				Instance.SaveGameData ();
			}
		}
		
		public bool IsLastScene ()
		{
			// True when the player is on the final scene, e.g. index 3 with 4 scenes.
			return ((Player.CurrentSceneIndex + 1) == scenes.Count);
		}
		
		public ItemListDefinition GetItemByName (string name)
		{
			// Returns the match from the first category, in Categories order, that knows the name;
			// null if none does.
			foreach (Category category in Instance.Categories) {
				ItemListDefinition itemDefinition = category.GetItemByName (name);
				if (itemDefinition != null) {
					return itemDefinition;
				}
			}
			return null;		
		}
		
		/// <summary>
		/// Scenes before the current one unlock all rewards; the current one unlocks only items
		/// from days already passed.
		/// </summary>
		public void UnlockAchievedRewards ()
		{
			for (int i = 0; i < Instance.Player.CurrentSceneIndex; i++) {
				Instance.GetScene (i).CalendarSchedule.UnlockAllRewards ();
			}
			Instance.CurrentScene.CalendarSchedule.UnlockItemsPriorDay ();
		}
		
		/// <summary>
		/// Filled by CreateScenes keyed on Scene.Name, so scene names must be unique or Add throws.
		/// </summary>
		public Dictionary<string, Scene> SceneMap = new Dictionary<string, Scene>();
		
		/// <summary>
		/// Matches on UnityScene, not on the Name used as the SceneMap key.
		/// </summary>
		public Scene GetSceneBySceneName (string sceneName)
		{
			foreach (Scene scene in scenes) {
				if (scene.UnityScene == sceneName) {
					return scene;
				}
			}
			return null;
		}

		public ProgressTracker ProgressTracker {
			get { return progressTracker; }
		}
		
		public Inventory Inventory {
			get { return inventory; }
		}
		
		public ItemMenu ItemMenu {
			get { return itemMenu; }
		}

		private float musicVolume = 0.9f;
		private float sfxVolume = 0.7f;

		public float MusicVolume {
			get { return musicVolume; }
			set { musicVolume = value; }
		}

		public float SfxVolume {
			get { return sfxVolume; }
			set { sfxVolume = value; }
		}

		/// <summary>
		/// Order matters: scenes are parsed first, items loaded next, and only then each scene's
		/// unlock levels are computed from its position in the list.
		/// </summary>
		public void CreateScenes ()
		{
			scenes = new List<Scene>();
			
			TextAsset textAsset = (TextAsset) Resources.Load ("Gameplay/scenes");
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (textAsset.text);
			
			XmlNodeList listOfScenes = doc.GetElementsByTagName ("Scene");
			
			foreach (XmlNode scene in listOfScenes) {
				XmlNodeList childNodes = scene.ChildNodes;
				Scene tempScene = new Scene ();
				tempScene.ReadFromXml (childNodes);
				scenes.Add (tempScene);
				SceneMap.Add (tempScene.Name, tempScene);
			}
			LoadItems ();
			int index = 0;
			foreach (Scene scene in scenes) {
				scene.CalculateItemUnlockLevels (index);
				index ++;
			}
			foreach (Scene scene in scenes) {
				if (!scene.Validate ()) {
					// Any scene failing validation aborts setup with an exception.
					throw new System.Exception ();
				}
			}
		}
		
		public void LoadItems ()
		{
			Categories = Items.LoadItems ("Gameplay/items");
		}
		
		public void SaveGameData ()
		{
			Data.Save ();
		}
		
		public bool tutorialFirstTime = true;

		/// <summary>
		/// The marker file's existence decides the result; on the first check it is written, so
		/// every later check, including in later runs, sets tutorialFirstTime false.
		/// </summary>
		public void CheckFirstTimeTutorial ()
		{
			string path = Application.persistentDataPath + "/tutorial.dat";
			if (File.Exists (path)) {
				tutorialFirstTime = false;
			} else {
				tutorialFirstTime = true;
				string text = "tutorial completed";
				byte[] data = new System.Text.UTF8Encoding (true).GetBytes (text);
				Common.IO.FileHandle.WriteAllBytes (path, data);
			}
		}

		/// <summary>
		/// Each block runs only while its field is null, so repeated calls do not reload; the Data
		/// block also sets up IAP, scenes and the ad manager, which requires an AdManager object in
		/// the scene.
		/// </summary>
		public void Initialize ()
		{
			if (GameConfiguration == null) {
				Instance.GameConfiguration = new GameConfiguration ();
				Instance.GameConfiguration.Load (); //load here because configs will be used in each game session
			}
			if (LatestUserInfo == null) {
				LatestUserInfo = new LatestUserInfo ();
				LatestUserInfo.Load();
			}
			
			if (Data == null) {
				Data = new GameData ();
				IAPManager = new IAPManager ();
				IAPManager.Initialize ();
				CreateScenes ();
				adManager = GameObject.Find ("AdManager").GetComponent<AdManager> ();
			}
		}
		
		/// <summary>
		/// Achievement and leaderboard data are saved before their references are dropped;
		/// afterwards those properties and Inventory, ItemMenu and ProgressTracker return null.
		/// </summary>
		public void Uninitialize ()
		{
			DestroyPopupManager ();
			
			if (inventory != null) {
				inventory.Uninitialize();
				inventory = null;
			}
			
			if (itemMenu != null) {
				itemMenu.Uninitialize();
				itemMenu = null;
			}
			
			achievementManager.Save ();
			leaderboardManager.Save ();
			
			achievementManager = null;
			leaderboardManager = null;
			notificationManager = null;
			progressTracker = null;
		}
		
		public void CreatePopupManager(MainLogic mainLogic)
		{
			PopupManager = new PopupManager(mainLogic);
		}
		
		public void DestroyPopupManager()
		{
			if (PopupManager != null)
			{
				PopupManager.Dispose();
				PopupManager = null;
			}
		}
		
		/// <summary>
		/// Puts the player's gear on the character and unlocks items of every scene up to and
		/// including the current one, e.g. current index 1 unlocks scenes 0 and 1.
		/// </summary>
		public void ApplyGameData ()
		{
			GameObject playerGameObject = PlayerGameObject;
			Data.Player.ApplyGear (playerGameObject);

			for (int i = 0; i < scenes.Count; i += 1) {
				if (i <= Instance.Player.CurrentSceneIndex) {
					scenes [i].UnlockItems ();
				}
			}
		}

		public void CreatePlayer()
		{
			Data.Player = new Player ();
			Data.Player.RecalculateSkillData ();
		}
		
		/// <summary>
		/// A null player is stored as is; skill data is recalculated only for a real one.
		/// </summary>
		public void UpdatePlayer(Player newPlayer)
		{
			Data.Player = newPlayer;
			
			if(newPlayer != null)
			{
				newPlayer.RecalculateSkillData ();
			}
		}
		
		public void AddToAddedObjects (GameObject go)
		{
			AddedObjects.Add (go, go);
		}

		public void RemoveFromAddedObjects (GameObject go)
		{
			AddedObjects.Remove (go);
		}
		
		/// <summary>
		/// Unity's Object.Destroy takes effect at the end of the frame; the registry is cleared now
		/// so no method walks the doomed objects.
		/// </summary>
		public void DestroyAddedObjects ()
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				Object.Destroy (kvp.Value);
			}
			AddedObjects.Clear ();
		}
		
		public void SetAddedObjectsVisible (bool value)
		{
			foreach (KeyValuePair<GameObject, GameObject> kvp in AddedObjects) {
				kvp.Value.SetActive (value);
			}
		}
		
		public Bounds dbgBounds;
	}
}
