using UnityEngine;
using System;
using System.Collections;
using Zalvitor;

namespace Zalvitor
{
    public class CloudService : MonoBehaviour
    {
        //events
        public event EventHandler<GameDataArgs> gameDataReceived;
        /// <summary>
        /// Raised with this as the sender after a successful post, and with a null sender after a
        /// failed one.
        /// </summary>
        public event EventHandler postGameDataCompleted;
        /// <summary>
        /// The arguments are non-null only when the check found the service online.
        /// </summary>
        public event EventHandler networkConnectionChecked;
        /// <summary>
        /// Reports the seconds remaining before a retry check, once per second.
        /// </summary>
        public event EventHandler<NetworkCheckTimerArgs> networkCheckTime;

        public class GameDataArgs : EventArgs
        {
            public string data;
            public bool success;
            public GameDataArgs(string data, bool success)
            {
                this.data = data;
                this.success = success;
            }
        }

        public class NetworkCheckTimerArgs : EventArgs
        {
            public int time;
            public NetworkCheckTimerArgs(int time)
            {
                this.time = time;
            }
        }

        /// <summary>
        /// These are counted in one-second timer ticks.
        /// </summary>
        const int NETWORKCHECK_DELAY_DURATION = 15;
        const int MAX_NETWORKCHECK_RETRIES = 2;
        const int NETWORK_CONNECTION_CHECK_RETRY_DELAY = 11;

        private string secretKey = "YOUR_SECRET_KEY";
        private string getGameDataURL = "http://www.gamebackend.example/wts/getgd2.php?";
        private string postGameDataURL = "http://www.gamebackend.example/wts/postgd.php?";
        private string getConfigURL = "http://www.gamebackend.example/wts/getconfig.php";
        private string networkConnectionCheckURL = "http://www.gamebackend.example/wts/networkcheck.php";
        /// <summary>
        /// The number of one-second ticks between automatic saves.
        /// </summary>
        public int autoSaveInterval = 60;
        int currentTime;
        int networkCheckDelay = NETWORKCHECK_DELAY_DURATION;
        bool networkCheckConnectionEnabled = true;
        bool networkCheckTimerEnabled = false;
        public int networkCheckRetryCount = MAX_NETWORKCHECK_RETRIES;
        int networkConnectionCheckRetryDelay = NETWORK_CONNECTION_CHECK_RETRY_DELAY;
        /// <summary>
        /// Set when an autosave fires, so that the post that follows restarts the timer. Both the
        /// start and stop paths clear it.
        /// </summary>
        bool restartAutoSaveTimer = false;

        public enum NetworkState
        {
            EOffline,
            EOnline
        }

        public NetworkState previousNetworkState = NetworkState.EOffline;
        public NetworkState currentNetworkState = NetworkState.EOffline;
        public bool Retrying;

        public bool RemoteGameDataRequired()
        {
            Debug.Log("PreviousNetworkState: " + previousNetworkState);
            Debug.Log("currentNetworkState: " + currentNetworkState);

            // True only when the most recent check moved the state from offline to online.
            return (previousNetworkState == NetworkState.EOffline) && (currentNetworkState == NetworkState.EOnline);
        }

        // Use this for initialization
        void Start()
        {

        }

        void Awake()
        {

        }


        public void CheckNetworkConnectionAsync()
        {
            StartCoroutine("CheckNetworkConnection");
        }

        void WaitForNetworkConnectionCheckRetry()
        {
            // The first tick comes almost at once. Starting from 11, listeners see 10 down to 0,
            // and the check starts about ten seconds later.
            networkConnectionCheckRetryDelay--;

            if (networkCheckTime != null)
            {
                networkCheckTime(this, new NetworkCheckTimerArgs(networkConnectionCheckRetryDelay));
            }

            if (networkConnectionCheckRetryDelay == 0)
            {
                // Resets the countdown so the next delayed check starts from the full length
                // again.
                networkConnectionCheckRetryDelay = NETWORK_CONNECTION_CHECK_RETRY_DELAY;
                CancelInvoke("WaitForNetworkConnectionCheckRetry");
                CheckNetworkConnectionAsync();
            }
        }

        public void StartDelayedNetworkConnectionCheck()
        {
            networkConnectionCheckRetryDelay = NETWORK_CONNECTION_CHECK_RETRY_DELAY;
            InvokeRepeating("WaitForNetworkConnectionCheckRetry", 0.001F, 1);
        }


        public IEnumerator CheckNetworkConnection()
        {
            WWW www = new WWW(networkConnectionCheckURL);

            yield return www;

            // The old state is kept before updating, so RemoteGameDataRequired can detect a
            // transition.
            previousNetworkState = currentNetworkState;

            if (www.error == null)
            {
                string msg = www.text.Trim();

                // Only an exact CONNECTION_OK body, after trimming, counts as online. Any other
                // reply counts as offline.
                bool connected = msg == "CONNECTION_OK";

                if (connected)
                {
                    Debug.Log("www response ok");
                    currentNetworkState = NetworkState.EOnline;
                }
                else
                {
                    Debug.Log("www response text != CONNECTION_OK: " + msg);
                    currentNetworkState = NetworkState.EOffline;
                }
            }
            else
            {
                Debug.Log("www response not ok: " + www.error);
                currentNetworkState = NetworkState.EOffline;
            }

            if (networkConnectionChecked != null)
            {
                networkConnectionChecked(this, currentNetworkState == NetworkState.EOnline ? new EventArgs() : null);
            }
        }




        public IEnumerator GetGameData()
        {
            // The user id goes in the query string, so LatestUserInfo must be set before this
            // runs.
            string get_url = getGameDataURL + "id=" + Game.Instance.LatestUserInfo.UserId;

            WWW www = new WWW(get_url);
            yield return www;

            // On failure, the error text is delivered in the data field with success set to false.
            if (www.error != null)
            {
                if (gameDataReceived != null)
                {
                    GameDataArgs gdas = new GameDataArgs(www.error, false);
                    gameDataReceived(this, gdas);
                }
            }
            else
            {
                string data = www.text.Trim();

                if (gameDataReceived != null)
                {
                    GameDataArgs gdas = new GameDataArgs(data, true);
                    gameDataReceived(this, gdas);
                }
            }
        }

        public void PostGameDataAsync()
        {
            // Posts only when the Social user is authenticated and the last check found the
            // service online. Otherwise a pending autosave just restarts its timer, so saving
            // keeps cycling while offline.
            if (Social.localUser.authenticated && Game.Instance.CloudService.currentNetworkState == NetworkState.EOnline)
            {   
                StartCoroutine("PostGameData");
            }
            else if (restartAutoSaveTimer)
            {
                StartAutoSaveTimer();
            }
        }

        public IEnumerator PostGameData()
        {
            // The player's XML is sent as UTF-8 binary under the field data, together with the
            // user id.
            string gameData = Game.Instance.Data.GenerateXML(Game.Instance.Player);
            byte[] dataInBytes = System.Text.Encoding.UTF8.GetBytes(gameData);

            WWWForm postForm = new WWWForm();

            postForm.AddField("id", Game.Instance.LatestUserInfo.UserId);
            postForm.AddBinaryData("data", dataInBytes);

            // Post the URL to the site and create a download object to get the result.
            WWW www = new WWW(postGameDataURL, postForm);
            yield return www; // Wait until the download is done

            if (www.error != null)
            {
                Debug.Log("There was an error posting game data: " + www.error);

                // The autosave timer restarts whether the post fails or succeeds, but only when an
                // autosave triggered the post.
                if (restartAutoSaveTimer)
                {
                    StartAutoSaveTimer();
                }

                if (postGameDataCompleted != null)
                {
                    postGameDataCompleted(null, null);
                }
            }
            else
            {
                if (restartAutoSaveTimer)
                {
                    StartAutoSaveTimer();
                }

                if (postGameDataCompleted != null)
                {
                    postGameDataCompleted(this, null);
                }
            }
        }

        public IEnumerator GetGameConfiguration()
        {
            WWW www = new WWW(getConfigURL);
            yield return www;

            if (www.error != null)
            {
                print("There was an error getting the game configuration: " + www.error);
            }
            else
            {
                string msg = www.text.Trim();

                // The backend returns this sentinel text when it has no configuration. Network
                // errors are only logged.
                bool gameConfigExist = msg != "NO_GAMECONFIGURATION_AVAILABLE";

                if (gameConfigExist)
                {   
                    GameConfiguration newConfig = new GameConfiguration();

                    // The new configuration is saved and made active only if parsing succeeds,
                    // otherwise the current one stays.
                    bool dataOk = newConfig.ParseHttpData(msg);

                    if (dataOk)
                    {
                        //store game configuration
                        newConfig.Save();

                        Game.Instance.GameConfiguration = newConfig;
                    }
                }
            }
        }

        public void StartNetworkCheckTimer()
        {
            // Each start restarts the delay from the full 15 ticks.
            networkCheckDelay = NETWORKCHECK_DELAY_DURATION;

            networkCheckTimerEnabled = true;
            InvokeRepeating("NetworkCheckTimer", 0.001F, 1);
        }

        public void StopNetworkCheckTimer()
        {
            // Also cancels any retry countdown already running, so no check fires after the stop.
            networkCheckConnectionEnabled = false;
            networkCheckTimerEnabled = false;
            CancelInvoke("NetworkCheckTimer");
            //if retry corroutine is running, cancel it too
            CancelInvoke("WaitForNetworkConnectionCheckRetry");
        }

        private void NetworkCheckTimer()
        {
            // With the first tick almost at once, the counter reaches zero on the fifteenth tick,
            // about 14 seconds after the start.
            networkCheckDelay--;

            if (networkCheckDelay == 0)
            {
                networkCheckTimerEnabled = false;
                CancelInvoke("NetworkCheckTimer");

                // Re-enables connection checks and restores the retry count before the check
                // begins.
                networkCheckConnectionEnabled = true;
                networkCheckRetryCount = MAX_NETWORKCHECK_RETRIES;

                //start async connection check
                Game.Instance.CloudService.CheckNetworkConnectionAsync();
            }

        }

        public void StartAutoSaveTimer()
        {
            // Clears the restart flag and counts again from zero.
            restartAutoSaveTimer = false;

            currentTime = 0;
            InvokeRepeating("AutoSaveTimerStep", 0.001F, 1);
        }

		/// <summary>
		/// Saves at once, stops the timer and clears the restart flag, so the post that follows
		/// does not start a new autosave cycle.
		/// </summary>
		public void StopAutoSaveTimer(){
		
			Game.Instance.SaveGameData ();

			CancelInvoke ("AutoSaveTimerStep");
		
			currentTime = 0;
			restartAutoSaveTimer = false;

			PostGameDataAsync ();
		
		}

        private void AutoSaveTimerStep()
        {
            currentTime++;

            // With the default interval of 60, the save happens on the sixtieth tick.
            if (currentTime == autoSaveInterval)
            {
                Game.Instance.SaveGameData();
                CancelInvoke("AutoSaveTimerStep");
                currentTime = 0;

                // The flag must be set before posting, so that the post path restarts the timer
                // once it finishes.
                restartAutoSaveTimer = true;

                PostGameDataAsync();
            }

        }

    }
}
