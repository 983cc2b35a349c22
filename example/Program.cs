// The start: does the engine's part as a scene would (creates the objects, sets their inspector values,
// runs frames) and prints what each object's transform did.
using System;
using UnityEngine;

static class Program
{
    static T Create<T>() where T : Component, new()
    {
        return new GameObject().AddComponent<T>();
    }

    static void Main(string[] args)
    {
        var settings = Create<Settings>();
        settings.levelCount = 3;
        settings.versionNumber = 1;
        settings.volumeMusic = 0.8f;
        settings.volumeSfx = 0.4f;
        Create<ScoreClientCommunication>();

        var player = new GameObject();
        Blackboard.playerCharacter = player;
        var camera = Create<TrackPlayerAtConstantOffset>();
        camera.transform.position = new Vector3(0, 5, -10);
        var spinALittle = Create<SpinALittle>();
        var spinAllAround = Create<SpinAllAround>();
        var musicBar = Create<VolumeScaler>();
        var sfxBar = Create<VolumeScaler>();
        sfxBar.isMusicBar = false;

        for (int frame = 1; frame <= 5; frame++)
        {
            Engine.RunFrame();
            Console.WriteLine("Frame {0}: player at {1}, camera at {2}; SpinALittle {3}; SpinAllAround {4}",
                frame, player.transform.position, camera.transform.position, spinALittle.transform.rotation, spinAllAround.transform.rotation);
            // The player's own controller is not part of these scripts: the example moves the player.
            player.transform.position = player.transform.position + new Vector3(1, 0, 0.5f);
        }
        Console.WriteLine("Music bar scale {0}, sfx bar scale {1}", musicBar.transform.localScale, sfxBar.transform.localScale);
    }
}
