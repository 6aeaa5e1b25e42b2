/*
 * Starts the looping sound named by objectSpecificLoopingSound when the object starts. It stops
 * the sound by the same name on destroy, unless the shared sound handler is already gone.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {

    public string objectSpecificLoopingSound = string.Empty;
    public float volume = 0.2f;

	void Start () {
        Zalvitor.Game.Instance.SoundHandler.play(objectSpecificLoopingSound, volume, true);
	}

	void Update () {
	}

    void OnDestroy()
    {
        if (Zalvitor.Game.Instance.SoundHandler != null)
        {
            Zalvitor.Game.Instance.SoundHandler.stop(objectSpecificLoopingSound,true);
        }
    }

}
