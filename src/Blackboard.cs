/*
 * Shared static slots: Settings.Awake fills settings, and the example and tests set
 * playerCharacter.
 */
using UnityEngine;

public static class Blackboard
{
    public static Settings settings;
    public static ScoreClientCommunication scoring;
    public static GameObject playerCharacter;
}
