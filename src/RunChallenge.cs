/*
 * Sets a scene up to run a challenge directly, stepping through phases across frames. Start caches
 * the MainLogic and hides the ChallengeObjects root. Update then waits for the HUD to exist,
 * initializes core components and gives the first calendar day a new Challenge. Next it waits for
 * the Scene object, hides the HUD panels and enables challenge testing, and finally it shows the
 * challenge objects and disables itself.
 */
using UnityEngine;
using Zalvitor;
using System.Linq;

public class RunChallenge : MonoBehaviour {

    MainLogic ml;
    GameObject challengeObjects;
    public string Goalname = string.Empty;
    Phase phase;

    enum Phase
    {
        None,
        Load,
        Run
    }

    /// <summary>
    /// Returns the Game scene whose UnityScene matches the MainLogic's
    /// levelForImmediateChallengeMode, or null when none does.
    /// </summary>
    public Scene ActiveScene
    {
        get
        {
            return Game.Instance.SceneMap.Values.Where(x => x.UnityScene == ml.levelForImmediateChallengeMode).FirstOrDefault();
        }
    }

	// Use this for initialization
	void Start () {
        ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
        challengeObjects = GameObject.Find("ChallengeObjects");
        challengeObjects.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	    switch(phase)
        {
            case Phase.None:
                GameObject hud = GameObject.Find("HUD");
                // GameObject.Find returns null until the HUD is loaded, so this phase retries
                // every frame until it appears.
                if(hud != null)
                {
                    ml.InitializePlaygroundCoreComponents(false);

                    Game.Instance.Calendar.SelectedDay = Game.Instance.ActiveScene.CalendarSchedule.FirstDay();
                    // A fresh Challenge replaces whatever the first day's challenge field held.
                    Challenge c = new Challenge();
                    Game.Instance.Calendar.SelectedDay.challenge = c;

                    phase = Phase.Load;
                }
                break;
            case Phase.Load:
                GameObject scene = GameObject.Find("Scene");
                if (scene != null)
                {
                    GameObject hudObject = GameObject.Find("HUD");
                    // Each FindChild path must exist under the HUD; these calls hide the panels
                    // not used while testing a challenge.
                    hudObject.transform.FindChild("Canvas/Purchase").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Drill").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/Inventory").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/PopupRoot").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/PlacementUI").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/ExerciseUI").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/TrainingUI/CancelButton").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/ChallengeButton").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/ItemsPanel").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/Calendar").gameObject.SetActive(false);
                    hudObject.transform.FindChild("Canvas/Training/Tutorial").gameObject.SetActive(false);

                    ml.EnableChallengeTesting();

                    phase = Phase.Run;
                }
                break;
            case Phase.Run:
                challengeObjects.SetActive(true);
                // Disabling the component stops Update, so the Run phase executes only once.
                this.enabled = false;
                break;
            default:
                break;
        }
	}
}
