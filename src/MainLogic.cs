/*
 * Runs the game's top-level state machine: each GameMode.GameState maps to one GameMode object in
 * a dictionary, and at most one of them is the active mode that receives per-frame updates, input,
 * collisions and the gameplay callbacks forwarded by the public methods. Every state change goes
 * through the private ActiveState setter, which looks up the from/to pair in a fade table built in
 * Start and either hands the switch to a FullScreenFader or applies it at once through
 * HandleStateChange. Outside immediateChallengeMode, startup registers only the two main-menu
 * modes and enters EMainMenuLoad. OnLevelWasLoaded then moves on to the main menu or, after the
 * base scene has loaded, registers the playground modes and starts scene loading. Those playground
 * modes and the shared popup, calendar and task objects are created once behind a flag and torn
 * down by UninitializePlaygroundCoreComponents before returning to the main menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zalvitor;


/// <summary>
/// Owns every registered mode and the current state. Other objects reach the active mode through
/// its public methods, many of which forward straight to activeMode and therefore need a registered
/// state to be active when they are called.
/// </summary>
public class MainLogic : MonoBehaviour {
   
    /// <summary>
    /// Guards InitializePlaygroundCoreComponents and UninitializePlaygroundCoreComponents so each
    /// runs its body once per cycle; it is set after the modes are added and cleared after they are
    /// removed.
    /// </summary>
    private bool playgroundCoreComponentsInitialized = false;
    private GameObject menuButton;

	/// <summary>
	/// One-shot request set through HideMenuButtonOnAnimation and consumed by HideMenuButton, which
	/// clears it after acting.
	/// </summary>
	private bool hideMenuButton = false;
	private bool loadingScene = false;
	public bool testMode = false;

    /// <summary>
    /// Every mode the state machine can switch to, keyed by its state. It is filled only through
    /// AddGameMode, which initializes a mode before storing it, and emptied through RemoveGameMode.
    /// </summary>
    private Dictionary<GameMode.GameState, GameMode> modes = new Dictionary<GameMode.GameState, GameMode>();
	/// <summary>
	/// The state whose mode is current. It changes only inside HandleStateChange, so while a fade
	/// is running it still holds the state the fade started from.
	/// </summary>
	private GameMode.GameState activeState = GameMode.GameState.ENone;
	/// <summary>
	/// Pending state applied by ChangeDelayedMode; ENone means nothing is pending.
	/// </summary>
	private GameMode.GameState delayedModeActivation = GameMode.GameState.ENone;
    public bool miniGamesMode = false;
    public bool immediateChallengeMode = false;
	public string levelForImmediateChallengeMode;
    private SoundHandler soundHandler;

	/// <summary>
	/// Mode object for activeState, or null when no mode is registered for that state. EBaseLoad is
	/// one example, because this class never registers it. The forwarding methods below dereference
	/// it directly.
	/// </summary>
	public GameMode activeMode = null;
	private Vector3 originalMenuButtonPosition;

	private List<GameObject> completedTargets = new List<GameObject>();

    /// <summary>
    /// Cached from the loaded scene in OnLevelWasLoaded; pauseButton holds the object named
    /// CharacterButton.
    /// </summary>
    private GameObject challengeButton = null;
    private GameObject pauseButton = null;
    private GameObject placementUIRotateXButton = null;
    private GameObject placementUIRotateYButton = null;

    private bool autoHidePanel = false;
    private bool gameInitialized = false;

	/// <summary>
	/// Created in Start outside immediateChallengeMode. The ActiveState setter hands matched
	/// transitions to it, and Update lets it run alone while a transition is in progress.
	/// </summary>
	private FullScreenFader fader = null;

	private bool startGameAfterBaseLoaded = false;

    private Material unique = null;

	/// <summary>
	/// Table of from/to state pairs that switch through the fader rather than at once. It is filled
	/// in Start and searched in insertion order by FindTransitionMatch.
	/// </summary>
	private List<Transition> fadeTransitions = new List<Transition>();

	// ---------------------------------------------------------------------------
	private GameMode GetGameMode(GameMode.GameState state)
	{
		// TryGetValue leaves retVal null when the state is not registered, so callers get null
		// rather than an exception. The callers that cast the result need the mode to be
		// registered.
		GameMode retVal = null;

		if (!modes.TryGetValue(state, out retVal))
		{
			// gamemode not found
		}

		return retVal;
	}

	// ---------------------------------------------------------------------------
	private void AddGameMode(GameMode.GameState state, GameMode mode)
	{
		// Initialize runs before the mode is stored, so no mode sits in the dictionary
		// uninitialized. Dictionary.Add throws on a state that is already registered, which is why
		// StartMiniGame removes its two modes before adding them again.
		mode.Initialize(this);
		modes.Add(state, mode);
	}

	// ---------------------------------------------------------------------------
	private void RemoveGameMode(GameMode.GameState state)
	{
		GameMode mode = null;

		// A state with no registered mode is ignored, so callers may remove states that were never
		// added. Otherwise the mode is uninitialized before it leaves the dictionary.
		if (modes.TryGetValue(state, out mode))
		{
			mode.Uninitialize();
			modes.Remove(state);
		}
	}

    // ---------------------------------------------------------------------------
    private Transition FindTransitionMatch(GameMode.GameState from, GameMode.GameState to)
	{
		// Linear search in insertion order. The first entry with the same from and to wins, and
		// null means the switch happens without a fade.
		foreach (Transition trans in fadeTransitions)
		{
			if (trans.from == from && trans.to == to)
			{
				return trans;
			}
		}

		return null;
	}

	// ---------------------------------------------------------------------------
	public GameMode.GameState ActiveState
	{
		get { return activeState; }
		private set
		{
			// A pair found in the fade table starts the fader and leaves activeState unchanged
			// here; any other pair switches immediately. Example: EMainMenu to EBaseLoad is in the
			// table and fades out, while EPlacement to EShooting is not and calls
			// HandleStateChange at once.
			Transition trans = FindTransitionMatch(activeState, value);
			if (trans != null)
			{
				fader.StartTransition(trans);
			}
			else
			{
				HandleStateChange(value);
			}
		}
	}

    // ---------------------------------------------------------------------------
    public void HandleStateChange(GameMode.GameState newState)
    {
        // The outgoing mode is told first, and only when a real state with a registered mode was
        // active. At startup activeState is ENone, so nothing is deactivated.
        if ( activeState != GameMode.GameState.ENone && activeMode != null)
        {
            activeMode.OnModeDeactivated();
        }
        activeState = newState;
        // Can be null for a state without a registered mode, such as EBaseLoad.
        activeMode = GetGameMode(activeState);

        // Entering EBaseLoad replaces the loaded scenes with the scene named base through a
        // non-additive load. OnLevelWasLoaded takes over once that load finishes.
        if (activeState == GameMode.GameState.EBaseLoad)
        {
            Debug.Log("LoadLevel base");
            Application.LoadLevel("base");
        }
		// The progress tracker receives the new mode, possibly null, before the mode's own
		// activation runs.
		Game.Instance.ProgressTracker.CurrentGameMode = activeMode;

        if (activeMode != null)
        {
            activeMode.OnModeActivated();
        }
    } // HandleStateChange
    

    // ---------------------------------------------------------------------------
    public bool DelayedModeActivation()
	{
		// True while a state is waiting for ChangeDelayedMode.
		return (delayedModeActivation != GameMode.GameState.ENone);
	}

	// ---------------------------------------------------------------------------
	public void ChangeDelayedMode()
	{
		// The pending state goes through the ActiveState setter, so fade transitions apply to it.
		// It is then cleared, so a second call does nothing.
		if (delayedModeActivation != GameMode.GameState.ENone)
		{
			ActiveState = delayedModeActivation;
			delayedModeActivation = GameMode.GameState.ENone;
		}
	}

	// ---------------------------------------------------------------------------
    public SoundHandler GetSoundHandler()
    {
        return soundHandler;
    }

    // ---------------------------------------------------------------------------
	public void InitializePlaygroundCoreComponents(bool initializeAll = true)
	{
		// A second call returns at once, even if the first one used initializeAll false. In that
		// case a later call with true does not add the modes that were skipped.
		if (playgroundCoreComponentsInitialized)
		{
			return;
		}

        // The task list is created only outside mini-games mode.
        if ( !Game.Instance.MiniGamesMode )
        {
            GameMode.tasks = new Tasks(this);
        }

		// The popup manager and calendar are created on each initialization and released again by
		// UninitializePlaygroundCoreComponents. The calendar starts hidden until ShowCalendar.
		Game.Instance.CreatePopupManager(this);
		Game.Instance.Calendar = new Calendar();
		Game.Instance.Calendar.SetVisible(false);

		// Challenge mode is registered in both cases. Every other playground mode, and the
		// tracker, inventory and item menu setup, need initializeAll.
		AddGameMode(GameMode.GameState.EChallenge, new ChallengeMode());
		if (initializeAll)
		{
			AddGameMode(GameMode.GameState.EPlacement, new PlacementMode());
			AddGameMode(GameMode.GameState.ETutorial, new TutorialMode());

			AddGameMode(GameMode.GameState.EShooting, new ShootingMode());

			AddGameMode(GameMode.GameState.EExercise, new ExerciseMode());
			AddGameMode(GameMode.GameState.EBallExercise, new BallExerciseMode());
			AddGameMode(GameMode.GameState.EGadgetExercise, new GadgetExerciseMode());
			AddGameMode(GameMode.GameState.EBallLauncherExercise, new BallLauncherExerciseMode());

			AddGameMode(GameMode.GameState.ECalendar, new CalendarMode());
			
			AddGameMode(GameMode.GameState.ESceneLoad, new SceneLoadMode());


			AddGameMode(GameMode.GameState.EDrill, new DrillMode());

			Game.Instance.ProgressTracker.Initialize(this);
            Game.Instance.Inventory.Initialize(this);
            Game.Instance.ItemMenu.Initialize(this);

            GameMode.HideGiftButton();
        }

		playgroundCoreComponentsInitialized = true;
	}

	/// <summary>
	/// Editor debug drawing that outlines Game.Instance.dbgBounds as a red wire box in the Scene
	/// view.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
        Gizmos.DrawWireCube(Game.Instance.dbgBounds.center, Game.Instance.dbgBounds.size);
	}

public void UninitializePlaygroundCoreComponents()
	{
		// Does nothing unless initialization ran, so the startup call from EnableMainMenuLoadMode
		// has no effect.
		if (!playgroundCoreComponentsInitialized)
		{
			return;
		}


		// Each removal passes over states that are not registered. Every removed mode is
		// uninitialized, but activeMode keeps its reference until the next HandleStateChange.
		RemoveGameMode(GameMode.GameState.EPlacement);
	    RemoveGameMode(GameMode.GameState.EChallenge);
		RemoveGameMode(GameMode.GameState.ETutorial);
		RemoveGameMode(GameMode.GameState.EShooting);
		
		RemoveGameMode(GameMode.GameState.EExercise);
		RemoveGameMode(GameMode.GameState.EBallExercise);
		RemoveGameMode(GameMode.GameState.EGadgetExercise);
		RemoveGameMode(GameMode.GameState.EBallLauncherExercise);
		
		RemoveGameMode(GameMode.GameState.ECalendar);
		RemoveGameMode(GameMode.GameState.ESceneLoad);
	    RemoveGameMode(GameMode.GameState.EInventory);
		RemoveGameMode(GameMode.GameState.EDrill);

        // The calendar is disposed and its reference cleared, so the next initialization creates a
        // fresh one.
        Game.Instance.ProgressTracker.Uninitialize();        
        Game.Instance.Calendar.Dispose();
        Game.Instance.Calendar = null;

        Game.Instance.PlayerGameObject.GetComponent<Character>().Cancel(); //Cancel all character animations (it may still be doing something in training/challenge mode)

		Game.Instance.DestroyPopupManager();

        // Tasks are disposed and the shared static is cleared, so the next initialization can
        // create them again.
        GameMode.tasks.Dispose(); 
        GameMode.tasks = null; 

		playgroundCoreComponentsInitialized = false;
	}

	// ---------------------------------------------------------------------------
	public void EnableMainMenuMode()
	{
        Debug.Log ("EnableMainMenuMode");
		// Goes through the setter; coming from EMainMenuLoad, this matches the fade-in entry in
		// the table.
		ActiveState = GameMode.GameState.EMainMenu;
	}

	// ---------------------------------------------------------------------------
	public void EnableMainMenuLoadMode()
	{
        Debug.Log ("MainLogic.EnableMainMenuLoadMode");

        // A running challenge is cancelled first, while its mode is still registered and active,
        // because the teardown below removes it.
        if (ActiveState == GameMode.GameState.EChallenge)
        {
            OnTrainingCancel();
        }

        // Teardown happens before the state change, so HandleStateChange deactivates the outgoing
        // mode only after it has been uninitialized.
        UninitializePlaygroundCoreComponents();

		// At startup this is the first state change: there is no fade entry from ENone, so
		// HandleStateChange runs at once and activates MainMenuLoadMode. From EPlacement,
		// ETutorial or EChallenge it fades out instead.
		ActiveState = GameMode.GameState.EMainMenuLoad;
	}

	// ---------------------------------------------------------------------------
	private void Start () {
        UnityEngine.Debug.Log("WTS started: " + DateTime.Now);
        
		// Sets the global shader color _GlobalDynamicShadowColor to black for every material that
		// reads it.
		Shader.SetGlobalColor ("_GlobalDynamicShadowColor", new Color(0.0f, 0.0f, 0.0f));

        UnityEngine.Debug.Log("Screen resolution: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);

		// mainmenu -> base:EFadeOut
		fadeTransitions.Add (new Transition (GameMode.GameState.EMainMenu, GameMode.GameState.EBaseLoad, FullScreenFader.FadeMode.EFadeOut));
		// mainmenu -> sceneload:EFadeOut
		fadeTransitions.Add (new Transition (GameMode.GameState.EMainMenu, GameMode.GameState.ESceneLoad, FullScreenFader.FadeMode.EFadeOut));

		// sceneload -> minigames:EFadeIn
		fadeTransitions.Add (new Transition (GameMode.GameState.ESceneLoad, GameMode.GameState.EMiniGames, FullScreenFader.FadeMode.EFadeIn));
		// sceneload -> placement:EFadeIn
		fadeTransitions.Add (new Transition (GameMode.GameState.ESceneLoad, GameMode.GameState.EPlacement, FullScreenFader.FadeMode.EFadeIn));
		// sceneload -> tutorial:EFadeIn
		fadeTransitions.Add (new Transition (GameMode.GameState.ESceneLoad, GameMode.GameState.ETutorial, FullScreenFader.FadeMode.EFadeIn));

		// placement -> sceneload:EFadeOut
		fadeTransitions.Add (new Transition (GameMode.GameState.EPlacement, GameMode.GameState.ESceneLoad, FullScreenFader.FadeMode.EFadeOut));
		// tutorial -> sceneload:EFadeOut
		fadeTransitions.Add (new Transition (GameMode.GameState.ETutorial, GameMode.GameState.ESceneLoad, FullScreenFader.FadeMode.EFadeOut));

		// calendar -> challenge:default
		fadeTransitions.Add (new Transition (GameMode.GameState.ECalendar, GameMode.GameState.EChallenge));

		// mainmenuload -> mainmenu:EFadeIn
		fadeTransitions.Add (new Transition(GameMode.GameState.EMainMenuLoad, GameMode.GameState.EMainMenu, FullScreenFader.FadeMode.EFadeIn));

		// minigames -> mainmenuload:EFadeOut
		fadeTransitions.Add (new Transition(GameMode.GameState.EMiniGames, GameMode.GameState.EMainMenuLoad, FullScreenFader.FadeMode.EFadeOut));

        fadeTransitions.Add(new Transition(GameMode.GameState.EMainMenuLoad, GameMode.GameState.EMainMenu, FullScreenFader.FadeMode.EFadeIn));


        // placement -> mainmenuload:EFadeOut
        fadeTransitions.Add(new Transition(GameMode.GameState.EPlacement, GameMode.GameState.EMainMenuLoad, FullScreenFader.FadeMode.EFadeOut));
        // tutorial -> mainmenuload:EFadeOut
        fadeTransitions.Add(new Transition(GameMode.GameState.ETutorial, GameMode.GameState.EMainMenuLoad, FullScreenFader.FadeMode.EFadeOut));

		// challenge -> mainmenuload:EFadeOut
		fadeTransitions.Add(new Transition(GameMode.GameState.EChallenge, GameMode.GameState.EMainMenuLoad, FullScreenFader.FadeMode.EFadeOut));
		
		// Keeps the object named Common alive across the non-additive loads started later.
		DontDestroyOnLoad(GameObject.Find("Common"));

	    // Immediate challenge mode skips the menu flow. It builds game data, items, scenes and the
	    // player directly, disables saving, and loads base and the configured level additively. No
	    // fader and no main-menu modes are created on this path.
	    if (immediateChallengeMode)
	    {
            Game.Instance.Data = new GameData();
            Game.Instance.LoadItems();
            Game.Instance.CreateScenes();
            Game.Instance.CreatePlayer();
            Game.Instance.Data.DoNotAllowSave = true;

            Application.LoadLevelAdditive("base");
            Application.LoadLevelAdditive(levelForImmediateChallengeMode);
	    }
	    else
	    {
	        if (fader == null)
	        {
	            fader = new FullScreenFader(this);
	        }

	        // Bind buttons in initial ui
	        Game.Instance.SoundHandler.bindButtonClicksToUI();

	        // Only the two main-menu modes are registered here. The playground modes are added
	        // after the base scene has loaded.
	        AddGameMode(GameMode.GameState.EMainMenu, new MainMenuMode());
	        AddGameMode(GameMode.GameState.EMainMenuLoad, new MainMenuLoadMode());
            
            Game.Instance.CheckFirstTimeTutorial(); //We need to check this way early in order to skip the Main menu if we are starting the first time

	        // Entering the main-menu load state is the last startup step, after the modes and the
	        // tutorial check are in place.
	        EnableMainMenuLoadMode();
        }		
    }

    // ---------------------------------------------------------------------------
    private void Awake()
    {
        UnityEngine.Debug.Log("WSC Awake: " + DateTime.Now);
        // Cached in Awake, which Unity runs before Start, and returned by GetSoundHandler.
        soundHandler = Game.Instance.SoundHandler;
    }

    IEnumerator InitializeGame()
	{
        // Waits until the end of the current frame and then ends without further work.
        yield return new WaitForEndOfFrame();
    }


    public void LoadSceneInCoroutine()
    {
        // Starts LoadScene, which only waits for the end of the frame.
        StartCoroutine(LoadScene());
    }

    // ---------------------------------------------------------------------------
    IEnumerator LoadScene ()
	{
        yield return new WaitForEndOfFrame();
    }

    // ---------------------------------------------------------------------------
    public void EnableChallengeTesting()
    {
        this.EnableChallengeMode();
    }

    // ---------------------------------------------------------------------------
    void OnLevelWasLoaded(int level)
    {
        // Unity calls this after each scene load, passing the scene's build index.
        UnityEngine.Debug.Log("OnLevelWasLoaded: " + level);
        // UI in the newly loaded scene needs its buttons bound to click sounds again.
        Game.Instance.SoundHandler.bindButtonClicksToUI();

        // There are three outcomes. Returning from a main-menu load moves on to the main menu, and
        // a base load started for the full game or for a mini-game sets up the playground. Any
        // other load only rebinds sounds.
        if (ActiveState == GameMode.GameState.EMainMenuLoad)
        {
            EnableMainMenuMode();
        }
        else if (Game.Instance.startGameAfterBaseLoaded || Game.Instance.startMiniGameAfterBaseLoaded)
        {
            // Full initialization with all modes; it does nothing if initialization has already
            // run.
            InitializePlaygroundCoreComponents();

            if (Game.Instance.startGameAfterBaseLoaded)
            {
                startGameAfterBaseLoaded = false;
                // Buttons are looked up in the freshly loaded scene and cached for later show and
                // hide calls. Both start flags are cleared, so a later load does not start the
                // game twice.
                menuButton = GameObject.FindGameObjectWithTag("ItemMenuButton");
                challengeButton = GameObject.Find("ChallengeButton");
                pauseButton = GameObject.Find("CharacterButton");
                Game.Instance.startGameAfterBaseLoaded = false;

                // Ads are initialized only when the first-time tutorial is not pending.
                if (!Game.Instance.tutorialFirstTime)
                {
                    Game.Instance.AdManager.Initialize();
                }
                // The current calendar day can be null, in which case no UI update is made.
                if (Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(null) != null)
                {
                    Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(null).UpdateUI();
                }

                EnableSceneLoadMode();
            }
            else if (Game.Instance.startMiniGameAfterBaseLoaded)
            {
                Game.Instance.startMiniGameAfterBaseLoaded = false;
                // Mini-game path: the flag is cleared before StartMiniGame, so a later load does
                // not restart it.
                this.StartMiniGame();
            }
        }
    }

    // ---------------------------------------------------------------------------
    public void StartMiniGame()
	{
		UnityEngine.Debug.Log("ml.startminigame");
		
        // Set first, so later checks such as the one in SceneLoadCompleted take the mini-game
        // branch.
        Game.Instance.MiniGamesMode = true;

        // Buttons are found and hidden only when they are not cached yet; buttons already cached
        // keep their current visibility.
        if (menuButton == null)
        {
            menuButton = GameObject.FindGameObjectWithTag("ItemMenuButton");
            menuButton.SetActive(false);
        }

        if (challengeButton == null)
        {
            challengeButton = GameObject.Find("ChallengeButton");
            challengeButton.SetActive(false);
        }

        // These are added without the playground guard, so the ESceneLoad of the full
        // initialization and the EMiniGames of an earlier mini-game are replaced first.
        RemoveGameMode(GameMode.GameState.ESceneLoad);
        RemoveGameMode(GameMode.GameState.EMiniGames);
        AddGameMode(GameMode.GameState.ESceneLoad, new SceneLoadMode());
        AddGameMode(GameMode.GameState.EMiniGames, new MiniGamesMode());

        // With MiniGamesMode set, SceneLoadCompleted later switches to EMiniGames instead of
        // placement or the tutorial.
        EnableSceneLoadMode();
	}

    // ---------------------------------------------------------------------------
    public void LaunchMiniGame()
    {
    }

    // ---------------------------------------------------------------------------
    public void StopGame()
    {
    }

    // ---------------------------------------------------------------------------
    public void EnableSceneLoadMode()
	{
		// Goes through the setter, so the fade-out entries from EMainMenu, EPlacement and
		// ETutorial into ESceneLoad apply.
		ActiveState = GameMode.GameState.ESceneLoad;
	}

	// ---------------------------------------------------------------------------
	public void OnCollisionEnter(Collision collision)
	{
		// Unity collision callback forwarded to the current mode.
		activeMode.OnCollisionEnter(collision);
	}


	// ---------------------------------------------------------------------------
	public void OnChallengeCompleted(bool passed)
	{
		// Reaches the challenge mode by its state rather than through activeMode, so it works
		// whichever mode is current, provided challenge mode is registered.
		ChallengeMode challengeMode = (ChallengeMode)GetGameMode(GameMode.GameState.EChallenge);
		challengeMode.OnChallengeCompleted(passed);
	}

    // ---------------------------------------------------------------------------
    public IEnumerator DelayedUnloadScene(string scene)
    {
        // Waits until the frame has finished before unloading the scene by name.
        yield return new WaitForEndOfFrame();
        SceneManager.UnloadScene(scene);
    }

    // ---------------------------------------------------------------------------
    public void UnloadScene(string scene)
	{
		// Started by method name, so Unity's StopCoroutine can also stop it by that name.
		StartCoroutine("DelayedUnloadScene", scene);
	}

    // ---------------------------------------------------------------------------
    public void DrillCompleted(GameObject drillObject)
	{
		// Looks up drill mode by state, regardless of which mode is active.
		DrillMode drillMode = (DrillMode)GetGameMode(GameMode.GameState.EDrill);
		drillMode.TargetCompleted(drillObject);
	}
	
	// ---------------------------------------------------------------------------
	public void AllowExerciseStop()
	{
		activeMode.AllowExerciseStop();
	}

	// ---------------------------------------------------------------------------
	public void PostScore(Drill drill)
	{
		UnityEngine.Debug.Log("posting score..");
		
		// Copies the drill's ball count, type, total score and target flag into a DrillResult and
		// logs its score.
		DrillResult result = new DrillResult();
		result.ballQuantity = drill.ballQuantity;
		result.type = drill.type;
		result.score = drill.totalScore;
		result.minScoreIsTarget = drill.minScoreIsTarget;
		
		UnityEngine.Debug.Log("current score before posting: "+result.score);
	}

	// ---------------------------------------------------------------------------
	public void TargetFailed(GameObject target)
	{
        // The object leaves the game's added-object list at the same time it is destroyed.
        Game.Instance.RemoveFromAddedObjects(target);
		Destroy(target);
	}
	
	// ---------------------------------------------------------------------------
	public void TargetCompleted(GameObject target)
	{
        Debug.Log("MainLogic.TargetCompleted");

        // Achievement and leaderboard events fire, and the active mode is told, for every
        // completed target before any state-specific handling.
        Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.EObjectCompleted);
        Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EObjectCompleted);

		activeMode.TargetCompleted(target);

		ObjectData od = target.GetComponent<ObjectData>();
		
		// In the drill and mini-game states nothing more happens here: the target earns no coins
		// and is not destroyed by this method.
		if (ActiveState != GameMode.GameState.EDrill && ActiveState != GameMode.GameState.EMiniGames)
		{
	        if (od != null)
	        {
	            // Training reward coins are paid in any state except challenge, and only when the
	            // object carries an item.
	            if (od.Item != null && ActiveState != GameMode.GameState.EChallenge)
	            {
	                Game.Instance.Player.AlterCoins(od.Item.trainingRewardInCoins);
	            }
	            
	            // If object has completion animation and is destructible, play the animation and wait until its done
	            if (od.itemCompletionAnimation != String.Empty && od.destructible)
	            {
	                // The current position is recorded on the ObjectData before the animation
	                // starts.
	                od.destroyPosition = target.transform.position;
	                
	                // The animation name is used as a Resources path. If no controller loads, or
	                // the target has no Animator in its children, control falls through to
	                // immediate destruction.
	                RuntimeAnimatorController ac = Resources.Load(od.itemCompletionAnimation) as RuntimeAnimatorController;
	                if (ac != null)
	                {
	                    Animator animator = target.GetComponentInChildren<Animator>();
	                    if (animator != null)
	                    {
	                        animator.enabled = true;
	                        animator.runtimeAnimatorController = ac;
	                        // Returns without destroying, so the object stays in the scene and
	                        // keeps its added-object entry while the animation plays.
	                        return;
	                    }
	                }
	            }
	        }

	        // Reached when there is no ObjectData, no animation name, no destructible flag, or no
	        // controller or Animator.
	        Game.Instance.RemoveFromAddedObjects(target);
	        Destroy(target);
		}
	}

    // ---------------------------------------------------------------------------
    public void OnCelebrationEnded()
	{
		activeMode.OnCelebrationEnded();
	}

    // ---------------------------------------------------------------------------
    public void OnHeaderEnded()
    {
        activeMode.OnHeaderEnded();
    }

    // ---------------------------------------------------------------------------
    public void OnBeDisappointedEnded()
    {
        activeMode.OnBeDisappointedEnded();
    }

    // ---------------------------------------------------------------------------
    public void HideMenuButton()
    {
		// Acts only after HideMenuButtonOnAnimation(true); the flag resets even when the button is
		// not cached.
		if (hideMenuButton)
		{
			if (menuButton != null)
			{
				menuButton.SetActive(false);
			}

			hideMenuButton = false;
		}
    }

    public bool IsItemMenuButtonEnabled()
    {
        // False while the button is not cached; otherwise reports whether it is active in the
        // hierarchy, which also requires its parents to be active.
        if (menuButton != null)
        {
            return menuButton.activeInHierarchy;
        }

        return false;
    }

    // ---------------------------------------------------------------------------
    public void SetItemMenuButtonVisible(bool enabled)
    {
        if (menuButton != null)
        {
            menuButton.SetActive(enabled);
        }
    }

    // ---------------------------------------------------------------------------
    public void SetMenuButtonEnabled(bool enabled)
    {
        Util.SetButtonEnabled(menuButton, enabled);
    }

    public void HideMenuButtonOnAnimation(bool value)
    {
        hideMenuButton = value;
    }


    // ---------------------------------------------------------------------------
    public void OnRetryChallenge()
    {
        StartChallenge();
    }

    // ---------------------------------------------------------------------------
    public void OnChallengeModeCompleted()
    {
        // Returning from a challenge goes to placement, which also shows the item menu button.
        EnablePlacementMode();
    }

    public void OnChallengeButtonClicked()
    {
        ShowCalendar();
	}
	
    public void OnEnergyButtonClicked()
    {
        // Works as a toggle: an open inventory is closed. Otherwise the inventory opens on the
        // energy category, but only in placement, shooting or challenge and only when the calendar
        // enables the inventory button.
        if (Game.Instance.Inventory.IsActive)
        {
            OnInventoryHideItemsPanel();
        }
        else if (ActiveState == GameMode.GameState.EPlacement || ActiveState == GameMode.GameState.EShooting || ActiveState == GameMode.GameState.EChallenge)
        {
            if (Game.Instance.Calendar.IsInventoryButtonEnabled())
            {
                // The item menu is closed first, then the inventory is opened and switched to the
                // energy category.
                HideCategoryList();
                EnableInventory();
                Game.Instance.Inventory.SelectCategory(Category.Type.EEnergy);
            }
        }
    }
	
    // ---------------------------------------------------------------------------
    public bool HideCategoryList()
    {
        // Returns true only when the item menu was active and its closing animation was started.
        if (Game.Instance.ItemMenu.IsActive)
        {
            Game.Instance.ItemMenu.DeactivateWithAnimation();
            return true;
        }

        return false;
    }

    public void OpenEnergyMenu()
    {

    }
	
	public void OnIngameMenuButtonClicked()
	{
        Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EIngameFrame, true);
    }

	// ---------------------------------------------------------------------------
	void Update ()
	{
        // Checked for null because the popup manager is created only by
        // InitializePlaygroundCoreComponents.
        if (Game.Instance.PopupManager != null)
        {
            Game.Instance.PopupManager.Update();
        }

        // While a fade runs, only the fader advances, and modes get no update or input until it
        // ends.
        if (fader != null && fader.TransitionInProgress())
		{
			fader.Update();
		}
        else if (ActiveState != GameMode.GameState.EMainMenu && ActiveState != GameMode.GameState.ENone && ActiveState != GameMode.GameState.EMainMenuLoad)
		{
            if (ActiveState != GameMode.GameState.ENone)
            {
				// Outside the main menu, main-menu load and empty states, the mouse supplies the
				// default pointer position and button state.
				float deltaTime = Time.deltaTime;
				
				bool pointerDown = Input.GetMouseButton(0);
				float deltaX = 0.0f;
				float deltaY = 0.0f;
				
				Vector3 pos = Input.mousePosition;
				
				// When there are touches, the first touch replaces the mouse position, and a touch
				// in its Began phase counts as pressed even if the mouse button reads up.
				if (Input.touches.Length > 0)
				{
					Touch t = Input.touches[0];
					deltaX = t.deltaPosition.x * deltaTime;
					deltaY = t.deltaPosition.y * deltaTime;
					pos.x = t.position.x;
					pos.y = t.position.y;
					
					if (t.phase == TouchPhase.Began)
					{
						pointerDown = true;
					}
				}
				
				// The mode updates every frame. Input reaches it only when the pointer is not over
				// UI or the mode reports IsTouchActive.
				if (activeMode != null)
				{
					activeMode.Update(deltaTime);
					
					bool pointerOverUIObject = IsPointerOverUIObject();
					if (!pointerOverUIObject || activeMode.IsTouchActive)
					{
						activeMode.ProcessInput(deltaTime, pos, pointerDown);
					}
				}
			}
		}
	}

    // ---------------------------------------------------------------------------
    private bool IsPointerOverUIObject()
    {
        // Raycasts every UI raycaster of the current EventSystem at the mouse position; any hit
        // means the pointer is over UI.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    // ---------------------------------------------------------------------------
    private bool IsPointerOverUIObject( Canvas canvas, Vector2 screenPosition )
    {
        // http://forum.unity3d.com/threads/canvas-ui-how-to-check-if-mouse-cursor-is-over-an-ui-plane.260908/

        // The ray cast appears to require only eventData.position.
        PointerEventData eventDataCurrentPosition = new PointerEventData( EventSystem.current );
        eventDataCurrentPosition.position = screenPosition;

        // Limits the test to one canvas's GraphicRaycaster at the given screen position.
        GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();

        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycaster.Raycast( eventDataCurrentPosition, results );

        return results.Count > 0;
    }

    // ---------------------------------------------------------------------------
    private bool IsPointerOverGameObject(int fingerId)
    {
        EventSystem eventSystem = EventSystem.current;
        // Wraps EventSystem.IsPointerOverGameObject for the given touch finger id.
        return eventSystem.IsPointerOverGameObject(fingerId);
    }

    // ---------------------------------------------------------------------------
    public void OnInventoryHideItemsPanel()
    {
        Game.Instance.Inventory.DeactivateWithAnimation();
    }

    // ---------------------------------------------------------------------------
    public void HideTrajectilePanel()
    {
    }

    // ---------------------------------------------------------------------------
    public void OnCalendarBackClicked()
	{
        HideCalendar();
	}
	
    // ---------------------------------------------------------------------------
    public void EnableChallengeMode()
    {
        // The calendar is hidden only outside immediate challenge mode. A switch from ECalendar
        // uses the table's entry with the default fade mode.
        if (!immediateChallengeMode)
        {
            HideCalendar();
        }

        ActiveState = GameMode.GameState.EChallenge;
    }
	
    // ---------------------------------------------------------------------------
    public void EnableBaseLoadMode()
	{
		Debug.Log("Starting base loading mode.");
		// From EMainMenu this fades out first; the load of the base scene itself starts in
		// HandleStateChange.
		ActiveState = GameMode.GameState.EBaseLoad;
	}

	public void EnableTutorialMode()
	{
		Debug.Log("Starting tutorial mode.");
		ActiveState = GameMode.GameState.ETutorial;
	}

	// ---------------------------------------------------------------------------
	public void EnableShootingMode(GameObject kickButton)
    {
        // The shooting spot is set on the mode before the state switch, so the mode already has it
        // when it is activated.
        ShootingMode shootingMode = (ShootingMode)GetGameMode(GameMode.GameState.EShooting);
		shootingMode.SetCurrentShootingSpot(kickButton);
        ActiveState = GameMode.GameState.EShooting;
    }

    // ---------------------------------------------------------------------------
    public void ShowCalendar()
    {
        Game.Instance.Calendar.SetVisible(true);
    }

    // ---------------------------------------------------------------------------
    public void HideCalendar()
    {
        Game.Instance.Calendar.SetVisible(false);
    }

	// ---------------------------------------------------------------------------
	public void EnablePlacementMode()
	{
        Debug.Log("EnablePlacementMode");
		// The item menu button is shown before the switch, since placement is the state in which
		// OnItemMenu opens the item menu.
		SetItemMenuButtonVisible(true);		
		ActiveState = GameMode.GameState.EPlacement;
	}
	
    // ---------------------------------------------------------------------------
    public void EnableInventory()
    {
        Game.Instance.Inventory.Activate();
    }

    // ---------------------------------------------------------------------------
    public void DisableInventory()
    {
        // Starts the closing animation only when the inventory is open.
        if (Game.Instance.Inventory.IsActive)
        {
            Game.Instance.Inventory.DeactivateWithAnimation();
        }
    }

	public void DelayedTrainingCancel()
	{
		Debug.Log("DelayedTrainingCancel");
		// Invoke by name calls RunTrainingCancel one second later, on whichever mode is active at
		// that time, which is not necessarily the one active now.
		Invoke("RunTrainingCancel", 1.0f);
	}

	private void RunTrainingCancel()
	{
		activeMode.OnTrainingCancel();
	}

	// ---------------------------------------------------------------------------
	public void EnableMiniGamesMode()
    {
        Debug.Log("EnableMiniGamesMode");
        ActiveState = GameMode.GameState.EMiniGames;
    }
    
	// ---------------------------------------------------------------------------
	public void EnableDrillMode(GameObject go)
	{
		// The drill object is handed to the drill mode before switching to it.
		DrillMode drillMode = (DrillMode)GetGameMode(GameMode.GameState.EDrill);
		drillMode.SetDrillObject(go);

		ActiveState = GameMode.GameState.EDrill;
	}

    // ---------------------------------------------------------------------------
    public void SceneLoadCompleted(GameObject scene)
	{
        Game.Instance.ApplyGameData(); //Ideally this should be called only here, but it seems that in another scripts for dependence or execution order it is appearing later
        // In the full game, placement refreshes against the loaded scene. Then either the tutorial
        // starts once, with its flag cleared, or the character goes to the scene and placement
        // begins. Mini-games go straight to EMiniGames.
        if (!Game.Instance.MiniGamesMode)
        {
            PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);
            placementMode.RefreshAfterSceneLoad(scene);

            if (Game.Instance.startTutorialAfterBaseLoaded)
            {
                Game.Instance.startTutorialAfterBaseLoaded = false;
                EnableTutorialMode();
            }
            else
            {
                Game.Instance.PlayerGameObject.GetComponent<Character>().GoToScene();
                EnablePlacementMode();
            }
        }
        else
        {
            EnableMiniGamesMode();
        }
    }

	// ---------------------------------------------------------------------------
	public void LoadMiniGame()
	{
    }

    // ---------------------------------------------------------------------------
    public void EnableGadgetExerciseMode(GameObject exerciseObject)
    {
		// The root of the given object's hierarchy is passed on, so the gadget mode receives the
		// topmost object rather than the given child.
		GameObject gadgetObject = exerciseObject.transform.root.gameObject;
        GadgetExerciseMode gadgetExerciseMode = (GadgetExerciseMode)GetGameMode(GameMode.GameState.EGadgetExercise);
		gadgetExerciseMode.SetCurrentExerciseObject(gadgetObject);

		ActiveState = GameMode.GameState.EGadgetExercise;
	}

    // ---------------------------------------------------------------------------
    public void EnableExerciseMode(GameObject exerciseObject)
    {
        UnityEngine.Debug.Log("EnableExerciseMode: " + exerciseObject.name);
        // As in the other exercise methods, the object is set on the mode before switching, so the
        // mode has it when activated.
        ExerciseMode exerciseMode = (ExerciseMode)GetGameMode(GameMode.GameState.EExercise);
		exerciseMode.SetCurrentExerciseObject(exerciseObject);

		ActiveState = GameMode.GameState.EExercise;
    }

    // ---------------------------------------------------------------------------
    public void EnableBallExerciseMode(GameObject exerciseObject)
    {
        BallExerciseMode ballExerciseMode = (BallExerciseMode)GetGameMode(GameMode.GameState.EBallExercise);
		ballExerciseMode.SetCurrentExerciseObject(exerciseObject);

		ActiveState = GameMode.GameState.EBallExercise;
    }

    // ---------------------------------------------------------------------------
    public void EnableBallLauncherExerciseMode(GameObject exerciseObject)
    {
        BallLauncherExerciseMode ballLauncherExerciseMode = (BallLauncherExerciseMode)GetGameMode(GameMode.GameState.EBallLauncherExercise);
        ballLauncherExerciseMode.SetCurrentExerciseObject(exerciseObject);

        ActiveState = GameMode.GameState.EBallLauncherExercise;
    }

    // ---------------------------------------------------------------------------
    public void OnPlacementUIOk ()
	{
		// Placement UI buttons reach placement mode by its state rather than through activeMode.
		PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);
		placementMode.OnPlacementUIOk();
	}

	// ---------------------------------------------------------------------------
	public void OnPlacementUICancel ()
	{
		PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);
		placementMode.OnPlacementUICancel();
	}

    // ---------------------------------------------------------------------------
    public void OnPlacementUIAddObject ()
	{
		PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);
        placementMode.OnPlacementUIAddObject();
    }

	// ---------------------------------------------------------------------------
	public void OnDrillEndFrameClosed ()
	{
		EnableMainMenuLoadMode();
	}
	
	// ---------------------------------------------------------------------------
	public void OnRetryDrill()
	{
		// Retries through the registered mini-games mode rather than through activeMode.
		MiniGamesMode miniGameMode = (MiniGamesMode)GetGameMode(GameMode.GameState.EMiniGames);
		miniGameMode.StartDrill(true);
	}

	// ---------------------------------------------------------------------------
	public void StartChallenge()
	{
	}

    // ---------------------------------------------------------------------------
    public void OnPointerDownEvent (BaseEventData baseEvent)
    {
        // Dispatches by the selected object's name: RotateX and RotateY go to the matching
        // placement handlers, and any other name is ignored.
        PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);

        if (baseEvent.selectedObject.name == "RotateX")
        {
            placementMode.OnPlacementUIRotateXPointerDown();
        }
        else if (baseEvent.selectedObject.name == "RotateY")
        {
            placementMode.OnPlacementUIRotateYPointerDown();
        }
    }

    // ---------------------------------------------------------------------------
    public void OnPointerUpEvent (BaseEventData baseEvent)
    {
        PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);

        if (baseEvent.selectedObject.name == "RotateX")
        {
            placementMode.OnPlacementUIRotateXPointerUp();
        }
        else if (baseEvent.selectedObject.name == "RotateY")
        {
            placementMode.OnPlacementUIRotateYPointerUp();
        }
    }

    // ---------------------------------------------------------------------------
    public void OnPointerDragEvent (BaseEventData baseEvent)
    {
        // The event is cast to PointerEventData to read the pointer's delta since the last update.
        PointerEventData eventData = (PointerEventData)baseEvent;

        PlacementMode placementMode = (PlacementMode)GetGameMode(GameMode.GameState.EPlacement);

        if (baseEvent.selectedObject.name == "RotateX")
        {
            placementMode.OnPlacementUIRotateXPointerDrag(eventData.delta);
        }
        else if (baseEvent.selectedObject.name == "RotateY")
        {
            placementMode.OnPlacementUIRotateYPointerDrag(eventData.delta);
        }
    }

	// ---------------------------------------------------------------------------
	public void OnExerciseCompleted ()
	{
		activeMode.OnExerciseCompleted();
	}

	// ---------------------------------------------------------------------------
	public void OnDrillCompleted()
	{
		activeMode.OnDrillCompleted();
	}

	// ---------------------------------------------------------------------------
	public void OnBagPickup()
	{
		activeMode.OnBagPickup();
	}
	
	// ---------------------------------------------------------------------------
	public void OnBagDrop()
	{
        activeMode.OnBagDrop();
	}

    // ---------------------------------------------------------------------------
    public void OnItemMenu()
    {
        // Toggle: closes an open inventory; otherwise opens the item menu, but only in placement.
        if (Game.Instance.Inventory.IsActive)
        {
            OnInventoryHideItemsPanel();
        }
        else if (ActiveState == GameMode.GameState.EPlacement)
        {
            Game.Instance.ItemMenu.Activate();
        }
    }

    // ---------------------------------------------------------------------------
    public void OnInventory ()
    {
        // Same toggle as OnEnergyButtonClicked, without selecting a category.
        if (Game.Instance.Inventory.IsActive)
        {
            OnInventoryHideItemsPanel();
        }
        else if (ActiveState == GameMode.GameState.EPlacement || ActiveState == GameMode.GameState.EShooting || ActiveState == GameMode.GameState.EChallenge)
        {
            if (Game.Instance.Calendar.IsInventoryButtonEnabled())
            {
                HideCategoryList();
                EnableInventory();                
            }
        }
    }

    // ---------------------------------------------------------------------------
    public void OnTrainingCancel()
	{
		activeMode.OnTrainingCancel();
	}
	
	// ---------------------------------------------------------------------------
	public void OnBallKicked()
	{
		activeMode.OnKickBall();
	}
	
	// ---------------------------------------------------------------------------
	public void OnBallKickUp()
	{
		activeMode.OnBallKickUp();
	}
	
	// ---------------------------------------------------------------------------
	public void OnBallOnGround()
	{
		activeMode.OnBallOnGround();
	}
	
	// ---------------------------------------------------------------------------
	public void OnKickEnded()
	{
		activeMode.OnKickEnded();
	}

    // ---------------------------------------------------------------------------
    public void OnGetUp()
    {
        activeMode.OnGetUp();
    }

    // ---------------------------------------------------------------------------
    public void OnHandClap()
    {
        // The clap sound is played before the active mode reacts.
        Game.Instance.SoundHandler.OnHandClap();
        activeMode.OnHandClap();
    }

    // ---------------------------------------------------------------------------
    void OnApplicationQuit()
    {
        Debug.Log("MainLogic.OnApplicationQuit");
        // On quit, a notification is scheduled and the game singleton is uninitialized.
        Game.Instance.NotificationManager.ScheduleNotification();
        Game.Instance.Uninitialize();
    }

    // ---------------------------------------------------------------------------
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("MainLogic.OnApplicationPause: " + pauseStatus);

        // Pausing schedules a notification, saves leaderboard data and freezes game time. Resuming
        // clears pending local notifications and sets timeScale back to 1, whatever it was before
        // the pause.
        if (pauseStatus)
        {
            Game.Instance.NotificationManager.ScheduleNotification();
            Game.Instance.LeaderboardManager.Save();
            Time.timeScale = 0.0f;
        }
        else
        {
            Game.Instance.NotificationManager.ClearLocalNotifications();
            Time.timeScale = 1.0f;
        }
    }

    // ---------------------------------------------------------------------------
    public void SetCurrentShootingSpot(GameObject gameObject)
    {
        // Forwards to the active mode, unlike EnableShootingMode, which sets the spot on the
        // shooting mode looked up by state.
        activeMode.SetCurrentShootingSpot(gameObject);
    }
}
