/*
 * Sends the player from the intro screen to the "startup" scene in three ways. A button click
 * loads it at once. Regaining focus sets a flag that the next Update acts on. Resuming from pause
 * schedules a load after 0.2 seconds. Game time is frozen while the app is paused or unfocused and
 * restored on return.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class IntroLogic : MonoBehaviour
{
    private bool loadStartupScene;

    public IntroLogic()
    {
    }

    private void Start()
    {
        base.GetComponent<Button>().onClick.AddListener(() => { LoadStartup(); });
    }

    private void Update()
    {
        if (this.loadStartupScene)
        {
            // Cleared before loading so one focus gain triggers only one load.
            this.loadStartupScene = false;

            Application.LoadLevel("startup");
        }
    }

    private void LoadStartup()
    {
        SceneManager.LoadScene("startup");  
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            Time.timeScale = 1f;

            // Invoke goes by method name, so renaming LoadStartup silently stops this delayed
            // load.
            base.Invoke("LoadStartup", 0.2f);
        }
        else if (paused)
        {
            Time.timeScale = 0f;
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Time.timeScale = 1f;

            this.loadStartupScene = true;
        }
        else if (!focus)
        {
            Time.timeScale = 0f;
        }
    }
}
