/*
 * Drives the main menu scene. On wake it builds the dialog helpers and then takes one of three
 * paths: it shows the first-time tutorial query, starts a network check that leads to platform
 * authentication, or, on a return to the menu, just rechecks the network. After authentication the
 * locally saved player is loaded, and when the menu is online and the service asks for it, the
 * cloud save is fetched. Several callbacks only set boolean flags, and Update acts on each flag in
 * a later frame and then clears it. When cloud progress is ahead of local progress, GameDataDialog
 * asks which copy to keep and calls back into UseLocalData or UseServerData. The nested dialogs
 * find their UI by path in their constructors, so GameObject.Find needs those objects to be active
 * at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using Zalvitor;
using System.Linq;

public class MainMenu : MonoBehaviour {
    private static MainMenu instance = null;

    private static List<object> friends = null;
    private static Dictionary<string, string> profile = null;

    private GameDataDialog gameDataDialog;
    private WelcomeBackDialog welcomeBackDialog;
    private UpdateGameDialog updateGameDialog;
    private TutorialQueryDialog tutorialQueryDialog;

    /// <summary>
    /// Holds the raw cloud save text from GameDataReceived until the player picks a copy.
    /// UseServerData parses it, and both choice paths reset it to empty.
    /// </summary>
    private string receivedPlayerData = string.Empty;
    private GameObject buttons = null;
    private GameObject currentBall = null;
    /// <summary>
    /// Searched by path on every access, unlike onlineIndicator below. GameObject.Find returns null
    /// when the object is missing or inactive.
    /// </summary>
    private GameObject userId
    {
        get
        {
            return GameObject.Find("MenuCanvas/Buttons/LoginLayout/UserId");
        }
    }

    private GameObject cachedOnlineIndicator;

    /// <summary>
    /// Cached after the first successful search. GameObject.Find skips inactive objects, so the
    /// first access must happen while the indicator is active; Awake makes that access just before
    /// hiding it.
    /// </summary>
    private GameObject onlineIndicator
    {
        get
        {
            if (cachedOnlineIndicator == null)
            {
                cachedOnlineIndicator = GameObject.Find("MenuCanvas/Buttons/LoginLayout/OnlineIndicator");
            }
            return cachedOnlineIndicator;
        }
    }

    private Zalvitor.MainMenuLevelSelector levelSelector;

    private bool updateUserId = false;

    /// <summary>
    /// Start runs after Awake and before the first Update, so the player hidden here is shown again
    /// by any showPlayerInMenu request Awake has already set.
    /// </summary>
    private void Start()
    {
        levelSelector = 
            new Zalvitor.MainMenuLevelSelector(
                this, 
                GameObject.Find("MenuCanvas/PopupDimLayer/LevelSelectionFrame"),
                GameObject.Find("MainGameLogic").GetComponent<MainLogic>());

        Game.Instance.PlayerGameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the shared player object, puts it in its idle state and snaps it to the position
    /// and rotation of the PlayerPositionInMenu marker.
    /// </summary>
    private void ShowPlayerInMenu()
    {
        Game.Instance.PlayerGameObject.SetActive(true);
        Game.Instance.PlayerGameObject.GetComponent<Character>().Idle();
        Game.Instance.PlayerGameObject.transform.position = GameObject.Find("PlayerPositionInMenu").transform.position;
        Game.Instance.PlayerGameObject.transform.rotation = GameObject.Find("PlayerPositionInMenu").transform.rotation;
    }

    /// <summary>
    /// Request flags set by Awake and the network and authentication callbacks. Update does the
    /// matching work once and clears the flag.
    /// </summary>
    private bool setOfflineIndicator = false;
    private bool setOnlineIndicator = false;
    private bool showPlayerInMenu = false;

    AudioSource menuMusicSource;

    bool initializeAchievements = false;
    bool initializeLeaderboards = false;

    /// <summary>
    /// Each flag is cleared after its action, so every request runs once. When both indicator flags
    /// are set in the same frame, offline wins, and the online flag stays set until a later frame
    /// with no offline request.
    /// </summary>
    void Update()
    {
        if (initializeAchievements)
        {
            Game.Instance.AchievementManager.Initialize();
            initializeAchievements = false;
        }

        if (initializeLeaderboards)
        {
            Game.Instance.LeaderboardManager.Initialize();
            initializeLeaderboards = false;
        }

        if (showPlayerInMenu)
        {
            ShowPlayerInMenu();
            // CreateBall reads the player's selected projectile, so it runs only after the player
            // has been shown.
            CreateBall();
            showPlayerInMenu = false;
        }

        if (updateUserId)
        {
            SetDisplayName();
            updateUserId = false;
        }

        if (setOfflineIndicator)
        {
            SetOffline();
            setOfflineIndicator = false;
        }
        else if (setOnlineIndicator)
        {
            SetOnline();
            setOnlineIndicator = false;
        }
    }

    /// <summary>
    /// Reached through GameDataDialog.SetVisible(false) outside the tutorial. The flag is cleared
    /// before the reward, so the bonus of 50 coins and full energy is paid once per flag.
    /// </summary>
    public void GameDataDialogClosed()
    {
        Debug.Log("MainMenu.GameDataDialogClosed");

        if (Game.Instance.ShowWelcomeBackDialog)
        {
            Game.Instance.ShowWelcomeBackDialog = false;
            Game.Instance.Player.AlterCoins(50);
            Game.Instance.Player.Nrg = Player.MAX_ENERGY_LEVEL;
            welcomeBackDialog.SetVisible(true);
        }

        // Restarts the network check timer whenever the dialog closes.
        Game.Instance.CloudService.StartNetworkCheckTimer();
    }

    void SetDisplayName()
    {
        userId.GetComponent<UnityEngine.UI.Text>().text = Game.Instance.LatestUserInfo.Username;
    }

    /// <summary>
    /// SetOffline and SetOnline both recolor every Image under the indicator. Offline fades the
    /// user name text to alpha 0.25, and online restores it to opaque white.
    /// </summary>
    void SetOffline()
    {
        onlineIndicator.SetActive(true);
        Image[] images = onlineIndicator.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            image.color = Color.red;
        }
        Text t = userId.GetComponent<Text>();
        t.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);    
    }

    void SetOnline()
    {
        onlineIndicator.SetActive(true);
        Image[] images = onlineIndicator.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            image.color = Color.green;
        }
        Text t = userId.GetComponent<Text>();
        t.color = Color.white;
    }

    /// <summary>
    /// Keeps the local player. It drops the cloud copy, allows saving again and uploads local data;
    /// PostGameDataCompleted unsubscribes itself and brings back the buttons when the upload ends.
    /// </summary>
    public void UseLocalData()
    {
        receivedPlayerData = string.Empty;
        Game.Instance.Data.DoNotAllowSave = false;
        Game.Instance.CloudService.postGameDataCompleted += PostGameDataCompleted;
        Game.Instance.CloudService.PostGameDataAsync();
        // The active scene is synced from the player before ApplyGameData, so the menu resumes at
        // the player's current scene.
        Game.Instance.ActiveSceneIndex = Game.Instance.Player.CurrentSceneIndex;
        Game.Instance.ApplyGameData();
        buttons.SetActive(true);
        SetDisplayName();
        showPlayerInMenu = true;
    }

    /// <summary>
    /// Saving stays blocked while the cloud text is parsed and swapped in. It is then reopened, and
    /// dataChanged is raised so SaveGameData writes the cloud copy locally before it is applied.
    /// </summary>
    public void UseServerData()
    {
        Game.Instance.Data.DoNotAllowSave = true;
        bool versionOk = false;
        Player player = Game.Instance.Data.ParseData(receivedPlayerData, ref versionOk);

        Game.Instance.UpdatePlayer(player);

        Game.Instance.ActiveSceneIndex = Game.Instance.Player.CurrentSceneIndex;
        Game.Instance.Data.DoNotAllowSave = false;
        Game.Instance.Player.dataChanged = true;

        Game.Instance.SaveGameData();
        Game.Instance.ApplyGameData();

        receivedPlayerData = string.Empty;
        buttons.SetActive(true);
        SetDisplayName();
        showPlayerInMenu = true;
    }

    /// <summary>
    /// The request runs as a coroutine on this component, so Unity stops it if the menu object is
    /// destroyed.
    /// </summary>
    public void RequestGameConfiguration()
    {
        StartCoroutine(Game.Instance.CloudService.GetGameConfiguration());
    }

    void Awake()
    {
        // ApplicationStarted is true only on the first entry after launch, when the logo player has
        // already started the menu music. Later returns to the menu start it again here, and take
        // the else branch below, which only rechecks the network.
        if (!Game.Instance.ApplicationStarted)
        {
            Game.Instance.SoundHandler.play("MenuMusic", 1.0f, true, true);
        }

        // Dialogs are created before anything hides the canvas, because their constructors find
        // their objects by path.
        gameDataDialog = new GameDataDialog(this);
        welcomeBackDialog = new WelcomeBackDialog();
        updateGameDialog = new UpdateGameDialog();
        tutorialQueryDialog = new TutorialQueryDialog();

        onlineIndicator.SetActive(false);
        buttons = GameObject.Find("MenuCanvas/Buttons");
        buttons.SetActive(true);
        SceneLoadMode.SceneToBeUnloaded = string.Empty;
        // The stored user name is written to the label on the first Update.
        updateUserId = true;

        Game.Instance.Initialize();

        if (Game.Instance.ApplicationStarted)
        {
            // A first-time player gets a fresh player with saving blocked and no cloud or network
            // setup, and the tutorial query is shown instead.
            if (Game.Instance.tutorialFirstTime)
            {
                Game.Instance.CreatePlayer();
                Game.Instance.Data.Player.dataChanged = false;
                Game.Instance.Data.DoNotAllowSave = true;
                Game.Instance.ApplyGameData();
                showPlayerInMenu = true;
                tutorialQueryDialog.SetVisible(true);            
            }
            else
            {
                SetupCloudService();
            }
        }
        else
        {
            // On a return to the menu, the indicator first shows the last known state. A new check
            // then refreshes it through NetworkConnectionChecked.
            if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline)
            {
                setOfflineIndicator = true;
            }
            else if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOnline)
            {
                setOnlineIndicator = true;
            }

            showPlayerInMenu = true;

            // OnDestroy removes this handler only when tutorialFirstTime is false.
            Game.Instance.CloudService.networkConnectionChecked += new System.EventHandler(NetworkConnectionChecked);
            Game.Instance.CloudService.CheckNetworkConnectionAsync();
        }
    }

    /// <summary>
    /// Creates the cloud service and subscribes before starting the asynchronous check, so the
    /// result has a handler. It then shows the wait panel, whose countdown comes from the network
    /// check timer.
    /// </summary>
    public void SetupCloudService()
    {
        Game.Instance.SetupCloudService();
        Game.Instance.CloudService.networkConnectionChecked += new System.EventHandler(NetworkConnectionChecked);
        Game.Instance.CloudService.CheckNetworkConnectionAsync();
        gameDataDialog.SetWaitDialogVisible(true);
    }

    /// <summary>
    /// Stops the menu music, and detaches the network handler only when tutorialFirstTime is false.
    /// </summary>
    void OnDestroy()
    {
        Game.Instance.SoundHandler.stop("MenuMusic", true, true);

        if (!Game.Instance.tutorialFirstTime)
        {
            Game.Instance.CloudService.networkConnectionChecked -= NetworkConnectionChecked;
        }
    }

    /// <summary>
    /// Null args mark a failed check. While retries remain, the handler decrements the count and
    /// schedules a delayed check without authenticating; with a count of 2, two more checks run,
    /// and a third failure marks the menu offline. Non-null args activate the Play Games platform
    /// and mark the menu online. In both outcomes authentication starts only if the local user is
    /// not yet authenticated.
    /// </summary>
    private void NetworkConnectionChecked(object sender, System.EventArgs args)
    {
        if (args == null)
        {
            if (Game.Instance.CloudService.networkCheckRetryCount > 0)
            {
                Game.Instance.CloudService.networkCheckRetryCount--;
                Game.Instance.CloudService.StartDelayedNetworkConnectionCheck();
                return;
            }
            else
            {
                setOfflineIndicator = true;
            }
        }
        else
        {
            PlayGamesPlatform.DebugLogEnabled = true;
            // Activate the Play Games platform. This will make it the default
            // implementation of Social.Active
            PlayGamesPlatform.Activate();

            setOnlineIndicator = true;
        }

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    /// <summary>
    /// Unsubscribes first, so one fetch is handled once. A null sender or a failed fetch hides the
    /// dialogs and keeps local data. An empty payload means the cloud has no save, so the local
    /// game is uploaded instead.
    /// </summary>
    void GameDataReceived(object sender, Zalvitor.CloudService.GameDataArgs gdas)
    {
        Game.Instance.CloudService.gameDataReceived -= new System.EventHandler<Zalvitor.CloudService.GameDataArgs>(GameDataReceived);

        if (sender != null)
        {
            if (gdas.success)
            {
                if (gdas.data != string.Empty)
                {
                    bool versionOk = false;
                    int cloudLevel = Game.Instance.Data.GetLevelFromData(gdas.data, ref versionOk);
                    // Local progress is Day + 1 plus 30 per scene index. For example, Day 4 in
                    // scene index 2 gives 4 + 1 + 60 = 65.
                    int localLevel = Game.Instance.Player.Day + 1 + (Game.Instance.Player.CurrentSceneIndex * 30);
                    receivedPlayerData = gdas.data;

                    // Stored for GameDataDialogClosed, which pays the welcome-back bonus when the
                    // dialog closes.
                    Game.Instance.ShowWelcomeBackDialog = Game.Instance.Data.GetWelcomeBackInfo(gdas.data);

                    // Only strictly newer cloud progress prompts the player. Equal levels keep
                    // local data with no prompt, and the menu buttons stay hidden until a choice
                    // is made.
                    if (cloudLevel > localLevel)
                    {
                        buttons.SetActive(false);
                        string description = "Saved game in cloud has more recent progress.\n\n";
                        description += "Do you want to replace local game (level " + localLevel + ")\n";
                        description += "with a save game from cloud (level " + cloudLevel + ")";
                        gameDataDialog.SetGameDataSyncDescription(description);
                        gameDataDialog.SetVisible(true);
                    }
                    else
                    {
                        gameDataDialog.SetWaitDialogVisible(false);
                        gameDataDialog.SetVisible(false);
                    }
                }
                else
                {
                    Game.Instance.CloudService.postGameDataCompleted += PostGameDataCompleted;
                    Game.Instance.CloudService.PostGameDataAsync();
                }
            }
            else
            {
                gameDataDialog.SetWaitDialogVisible(false);
                gameDataDialog.SetVisible(false);
            }
        }
        else
        {
            gameDataDialog.SetWaitDialogVisible(false);
            gameDataDialog.SetVisible(false);
        }
    }

    /// <summary>
    /// Detaches itself so later uploads don't repeat this UI reset. The buttons are found again by
    /// path before being shown.
    /// </summary>
    void PostGameDataCompleted(object sender, System.EventArgs e)
    {
        Game.Instance.CloudService.postGameDataCompleted -= PostGameDataCompleted;

        gameDataDialog.SetWaitDialogVisible(false);
        gameDataDialog.SetVisible(false);
        buttons = GameObject.Find("MenuCanvas/Buttons");
        buttons.SetActive(true);
    }

    /// <summary>
    /// Starts from the cached user info. On success it replaces that info with the platform's id
    /// and name and saves it, except when the platform reports one fixed user name, which leaves
    /// the cache as it was. On failure the cached identity is used as is.
    /// </summary>
    private void ProcessAuthentication(bool success)
    {
        Debug.Log("ProcessAuthentication: " + success);

        string userId = Game.Instance.LatestUserInfo.UserId;
        string displayName = Game.Instance.LatestUserInfo.Username;

        if (success)
        {
            Debug.Log("Authenticated: " + Social.localUser.userName);
            if (Social.localUser.userName != "Lerpz")
            {
                userId = Social.localUser.id;
                displayName = Social.localUser.userName;
                Game.Instance.LatestUserInfo.UserId = userId;
                Game.Instance.LatestUserInfo.Username = displayName;
                Game.Instance.LatestUserInfo.Save();
            }
        }
        else
        {
            Debug.Log("Failed to authenticate: " + Social.localUser.userName);
            displayName = Game.Instance.LatestUserInfo.Username;
            userId = Game.Instance.LatestUserInfo.UserId;
            Debug.Log("Using latest username: " + displayName);
        }

        // Achievements, leaderboards and the name label are refreshed in the next Update, on every
        // authentication result.
        initializeAchievements = true;
        initializeLeaderboards = true;
        updateUserId = true;
        bool versionOk = false;
        bool initializePlayer = false;

        // The player is loaded from storage under this user id only on the first pass after
        // launch. Clearing ApplicationStarted keeps a later re-authentication from reloading it. A
        // null load creates a new player and saves it at once; a loaded player is applied and
        // marked unchanged.
        if (Game.Instance.ApplicationStarted)
        {
            Player player = Game.Instance.Data.LoadFrom(userId, ref versionOk);
            Game.Instance.UpdatePlayer(player);
            Game.Instance.ApplicationStarted = false;

            if (Game.Instance.Player == null)
            {
                Game.Instance.CreatePlayer();
                Game.Instance.Data.Player.dataChanged = true;
                Game.Instance.Data.DoNotAllowSave = false;
                Game.Instance.ApplyGameData();
                Game.Instance.SaveGameData();
            }
            else
            {
                Game.Instance.ApplyGameData();
                Game.Instance.Data.Player.dataChanged = false;
                Game.Instance.Data.DoNotAllowSave = false;
            }

            showPlayerInMenu = true;
            initializePlayer = true;
        }

        // Cloud data is fetched only when the user is authenticated, the menu is online and the
        // service reports that remote data is required. Otherwise the dialogs are closed and the
        // indicator follows the current state. In any other network state this method leaves the
        // dialogs as they are.
        if (Social.localUser.authenticated
            && Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOnline
            && Game.Instance.CloudService.RemoteGameDataRequired())
        {
            Game.Instance.CloudService.gameDataReceived += new System.EventHandler<Zalvitor.CloudService.GameDataArgs>(GameDataReceived);
            StartCoroutine(Game.Instance.CloudService.GetGameData());
        }
        else if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline)
        {
            // On the first pass the player show was already requested above, so it is requested
            // here only on later passes.
            if (!initializePlayer)
            {
                showPlayerInMenu = true;                    
            }

            setOfflineIndicator = true;
            gameDataDialog.SetWaitDialogVisible(false);
            gameDataDialog.SetVisible(false);
            buttons.SetActive(true);
        }
        else if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOnline)
        {
            if (!initializePlayer)
            {
                showPlayerInMenu = true;
            }

            setOnlineIndicator = true;
            gameDataDialog.SetWaitDialogVisible(false);
            gameDataDialog.SetVisible(false);
            buttons.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps the existing ball when its name matches the selected projectile's prefab path, which
    /// is why new instances are renamed to that path. Otherwise the old ball is destroyed and a new
    /// one is loaded from Resources at the BallPositionInMenu marker.
    /// </summary>
    private void CreateBall()
    {
        bool createBall = true;

        if (currentBall != null)
        {
            if (currentBall.name == Game.Instance.Player.SelectedTrajectile.Prefab)
            {
                createBall = false;
            }
            else
            {
                Destroy(currentBall);
                createBall = true;
            }
        }

        if (createBall)
        {
            GameObject ballPosition = GameObject.Find("BallPositionInMenu");
            GameObject obj = Instantiate(Resources.Load(Game.Instance.Player.SelectedTrajectile.Prefab), ballPosition.transform.position, ballPosition.transform.rotation) as GameObject;
            obj.name = Game.Instance.Player.SelectedTrajectile.Prefab;
            currentBall = obj;
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Unlocks earned rewards before StartPlayground(true) starts the tutorial, skipping the level
    /// selector.
    /// </summary>
    public void StartTutorial()
    {
        GameMode.HideGiftButton();

        Game.Instance.UnlockAchievedRewards();
        Game.Instance.StartPlayground(true);
    }

    /// <summary>
    /// Only opens the selector; levels are started from its buttons.
    /// </summary>
    public void StartPlayground()
    {
        levelSelector.SetVisible(true);
    }

    public void Exit()
    {
        // Saves before quitting. Application.Quit does nothing in the editor.
        Game.Instance.SaveGameData();

        Application.Quit();
    }

    /// <summary>
    /// Finds its frame and Yes button by path once, starts hidden, and hides again when Yes is
    /// pressed.
    /// </summary>
    public class UpdateGameDialog
    {
        private GameObject frame;

        public UpdateGameDialog()
        {
            frame = GameObject.Find("MenuCanvas/UpdateRequiredDialog");

            GameObject okButton = frame.transform.FindChild("Frame/Yes").gameObject;
            okButton.GetComponent<Button>().onClick.AddListener(() => {
                OnOkButton(okButton);
            });

            frame.SetActive(false);
        }

        void OnOkButton(GameObject okButton)
        {
            SetVisible(false);
        }

        public void SetVisible(bool visible)
        {
            frame.SetActive(visible);
        }
    }

    /// <summary>
    /// Shown by GameDataDialogClosed after the bonus is paid. OK just hides it.
    /// </summary>
    public class WelcomeBackDialog
    {
        private GameObject frame;

        public WelcomeBackDialog()
        {
            frame = GameObject.Find("MenuCanvas/WelcomeBack");

            GameObject okButton = frame.transform.FindChild("Frame/OK").gameObject;
            okButton.GetComponent<Button>().onClick.AddListener(() => {
                OnOkButton(okButton);
            });

            frame.SetActive(false);
        }

        void OnOkButton(GameObject okButton)
        {
            SetVisible(false);
        }

        public void SetVisible(bool visible)
        {
            frame.SetActive(visible);
        }
    }

    /// <summary>
    /// Owns the login panel and its three parts: the wait panel with a countdown and close button,
    /// the local-or-cloud choice, and a yes/no confirmation. The choice buttons record useCloudData
    /// and switch to the confirmation, No returns to the choice, and Yes calls back into the menu.
    /// </summary>
    public class GameDataDialog
    {
        private GameObject login;
        private MainMenu menu;
        private GameObject gameDataSyncObj;
        private GameObject waitDialog;
        private GameObject confirmationDialog;
        private GameObject closeButton;
        /// <summary>
        /// Set by the choice button pressed last and read by Yes. No clears it.
        /// </summary>
        private bool useCloudData = false;

        /// <summary>
        /// Children are found through the login object with Transform.FindChild, which also reaches
        /// inactive children. Every part ends hidden, including the close button, which the
        /// countdown reveals later.
        /// </summary>
        public GameDataDialog(MainMenu menu)
        {
            login = GameObject.Find("MenuCanvas/Login");

            gameDataSyncObj = login.transform.FindChild("GameDataSync").gameObject;

            GameObject useLocal = login.transform.FindChild("GameDataSync/UseLocal").gameObject;
            useLocal.GetComponent<Button>().onClick.AddListener(() => {
                OnUseLocalButton(useLocal);
            });

            GameObject loadFromCloud = login.transform.FindChild("GameDataSync/LoadFromCloud").gameObject;
            loadFromCloud.GetComponent<Button>().onClick.AddListener(() => {
                OnLoadFromCloud(loadFromCloud);
            });

            confirmationDialog = login.transform.FindChild("ConfirmGameDataSync").gameObject;
            GameObject noButton = login.transform.FindChild("ConfirmGameDataSync/No").gameObject;
            noButton.GetComponent<Button>().onClick.AddListener(() => {
                OnNoButton(noButton);
            });

            GameObject yesButton = login.transform.FindChild("ConfirmGameDataSync/Yes").gameObject;
            yesButton.GetComponent<Button>().onClick.AddListener(() => {
                OnYesButton(yesButton);
            });

            gameDataSyncObj.SetActive(false);
            confirmationDialog.SetActive(false);

            waitDialog = login.transform.FindChild("Wait").gameObject;
            closeButton = waitDialog.transform.FindChild("Close").gameObject;
            closeButton.GetComponent<Button>().onClick.AddListener(() => {
                OnCloseWaitDialog(closeButton);
            });

            closeButton.SetActive(false);

            waitDialog.SetActive(false);

            login.SetActive(false);
            this.menu = menu;

        }

        public event System.EventHandler onClose;

        /// <summary>
        /// Hiding the panels runs GameDataDialogClosed, which restarts the network timer. The timer
        /// is stopped after that, so it ends stopped, and authentication is retried directly
        /// without another network check.
        /// </summary>
        private void OnCloseWaitDialog(GameObject closeButton)
        {
            waitDialog.SetActive(false);
            SetVisible(false);
            Game.Instance.CloudService.StopNetworkCheckTimer();
            Social.localUser.Authenticate(menu.ProcessAuthentication);
        }

        /// <summary>
        /// In the cloud path, UseServerData runs before SetVisible(false). In the local path,
        /// SetVisible(false) runs before UseLocalData.
        /// </summary>
        private void OnYesButton(GameObject button)
        {
            confirmationDialog.SetActive(false);

            // The cloud copy replaces the player before hiding pays the welcome-back bonus.
            if (useCloudData)
            {
                menu.UseServerData();
                SetVisible(false);
            }
            else
            {
                SetVisible(false);
                menu.UseLocalData();
            }
        }

        private void OnNoButton(GameObject button)
        {
            useCloudData = false;
            confirmationDialog.SetActive(false);
            gameDataSyncObj.SetActive(true);
        }

        /// <summary>
        /// Both choice buttons hide the choice, set the confirmation text and show the
        /// confirmation. They differ only in the flag and the wording.
        /// </summary>
        private void OnLoadFromCloud(GameObject button)
        {
            useCloudData = true;
            gameDataSyncObj.SetActive(false);
            confirmationDialog.transform.FindChild("Description").GetComponent<Text>().text = "Continue using saved game from cloud?";
            confirmationDialog.SetActive(true);
        }

        private void OnUseLocalButton(GameObject button)
        {
            useCloudData = false;
            gameDataSyncObj.SetActive(false);
            confirmationDialog.transform.FindChild("Description").GetComponent<Text>().text = "Continue using the locally saved game?";
            confirmationDialog.SetActive(true);
        }

        public void SetGameDataSyncDescription(string text)
        {
            gameDataSyncObj.transform.FindChild("Description").GetComponent<Text>().text = text;
        }

        /// <summary>
        /// For example, a time of 5 shows "Please Wait.. (5)".
        /// </summary>
        public void SetNetworkCheckTime(int time)
        {
            GameObject description = waitDialog.transform.FindChild("Description").gameObject;
            description.GetComponent<Text>().text = "Please Wait.. (" + time + ")";
        }

        /// <summary>
        /// Always hides the wait panel first. Hiding the dialog also notifies the menu when a cloud
        /// service exists and this is not the first-time tutorial, so each close path may pay the
        /// welcome-back bonus.
        /// </summary>
        public void SetVisible(bool visible)
        {
            waitDialog.SetActive(false);
            login.SetActive(visible);
            gameDataSyncObj.SetActive(visible);

            if (Game.Instance.CloudService != null
                && !visible
                && !Game.Instance.tutorialFirstTime)
            {
                menu.GameDataDialogClosed();
            }
        }

        /// <summary>
        /// Forces the login panel on even when hiding the wait panel, and every caller shown pairs
        /// false with SetVisible(false). Showing subscribes the countdown handler and hiding
        /// removes it; per C# event rules, each show adds one more subscription.
        /// </summary>
        public void SetWaitDialogVisible(bool visible)
        {
            login.SetActive(true);
            waitDialog.SetActive(visible);

            if (visible)
            {
                Game.Instance.CloudService.networkCheckTime += NetworkCheckTimer;
            }
            else
            {
                Game.Instance.CloudService.networkCheckTime -= NetworkCheckTimer;
            }
        }

        /// <summary>
        /// Updates the countdown on every tick. The close button appears only on a tick whose
        /// reported time is exactly 8.
        /// </summary>
        private void NetworkCheckTimer(object sender, Zalvitor.CloudService.NetworkCheckTimerArgs ncta)
        {
            if (ncta != null)
            {
                SetNetworkCheckTime(ncta.time);

                if (ncta.time == 8)
                {
                    ShowCloseButton();
                }
            }
        }

        public void ShowCloseButton()
        {
            closeButton.SetActive(true);
        }
    }
}
