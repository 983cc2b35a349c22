/*
 * Inspector values for the game. Awake, which AddComponent calls at once, makes the latest added
 * instance the one that Blackboard.settings gives to other code.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    public float volumeMusic = 1f;
    public float volumeSfx = 1f;
    public int versionNumber;
    public int levelCount;
    public string updateCheckURL;
    public string updateDownloadURL;
    public string ghostRunUrlUrl;
    public string scoreServerURL = "http://highscores.example";
    public string ghostRunUrl;
    public string ghostReplayXml;

    void Awake()
    {
        Blackboard.settings = this;
    }
}
