/*
 * Stretches the object's x scale to the music or sound-effects volume; Start always uses music
 * volume until the first Update.
 */
using UnityEngine;

public class VolumeScaler : MonoBehaviour {
    public bool isMusicBar = true;

    void Start()
    {
        transform.localScale = new Vector3(Blackboard.settings.volumeMusic, 1, 1);
    }
    void Update()
    {
        if (isMusicBar)
        {
            transform.localScale = new Vector3(Blackboard.settings.volumeMusic, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(Blackboard.settings.volumeSfx, 1, 1);
        }
    }
}
