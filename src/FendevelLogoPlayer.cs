/*
 * Plays a full-screen intro movie once, then loads the Intro scene with menu music. Update drives
 * a small phase machine: it starts the movie on the first frame, and the move from playing to
 * completed happens only in the focus and pause callbacks, which also freeze and restore
 * Time.timeScale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FendevelLogoPlayer : MonoBehaviour
{
    enum Phase
    {
        EVideoNotStarted,
        EVideoPlaying,
        EVideoCompleted,
        EIntroScheduled
    }

    /// <summary>
    /// Defaults to EVideoNotStarted, so the first Update starts the movie.
    /// </summary>
    private Phase m_phase;

    // Use this for initialization
    void Start()
    {
    }

    void PlayLogoVideo()
    {
        m_phase = Phase.EVideoPlaying;
        Handheld.PlayFullScreenMovie("Fendevel_Cinematic_Intro_portrait.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
    }

    void LoadIntro()
    {
        Zalvitor.Game.Instance.SoundHandler.play("MenuMusic", 1.0f, true, true);
        SceneManager.LoadScene("Intro");
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_phase)
        {
            case Phase.EVideoNotStarted:
                PlayLogoVideo();
                break;
            case Phase.EVideoPlaying:
                break;
            case Phase.EVideoCompleted:
                // LoadIntro runs 0.2 seconds later; switching to EIntroScheduled at once keeps
                // later frames from scheduling it again.
                Invoke("LoadIntro", 0.2f);
                m_phase = Phase.EIntroScheduled;
                break;
        }

    }

    void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
            Time.timeScale = 1.0f;

            if(m_phase == Phase.EVideoPlaying)
            {
                m_phase = Phase.EVideoCompleted;
            }
        }
        else if(!focus)
        {
            Time.timeScale = 0.0f;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            Time.timeScale = 1.0f;
            if (m_phase == Phase.EVideoPlaying)
            {
                m_phase = Phase.EVideoCompleted;
            }
        }
        else if (paused)
        {
            Time.timeScale = 0.0f;
        }
    }
}
