/*
 * Plays AmbientSample through the shared sound handler while this object exists, starting it in
 * Start and stopping it on destroy if the handler remains.
 */
using Zalvitor;
using UnityEngine;

public class AmbientSoundDef : MonoBehaviour 
{
    public string AmbientSample = string.Empty;
    public float Volume = 0.5f;

    void Start()
    {
        Game.Instance.SoundHandler.play(AmbientSample, Volume, true, true);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        if (Game.Instance.SoundHandler != null)
            Game.Instance.SoundHandler.stop(AmbientSample, true, true);
    }
}
