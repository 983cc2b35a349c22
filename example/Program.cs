// The start: does the engine's part as a scene would (creates the objects, sets their inspector values,
// runs frames) and prints what each object's transform did.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Every component gets its own new GameObject; AddComponent runs Awake before returning, so
    /// Settings is on the Blackboard as soon as it is created.
    /// </summary>
    static T Create<T>() where T : Component, new()
    {
        return new GameObject().AddComponent<T>();
    }

    static void Main(string[] args)
    {
        // Its fields are set below, after Awake but before any Start, which only the first
        // Engine.RunFrame calls.
        var settings = Create<Settings>();
        settings.levelCount = 3;
        settings.versionNumber = 1;
        settings.volumeMusic = 0.8f;
        settings.volumeSfx = 0.4f;
        // The score server stand-in's address (see the README): by default, the port that the README starts it on.
        string server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
        // The other addresses are the server plus the paths the score server answers: /version,
        // /download and /runs.
        settings.scoreServerURL = server;
        settings.updateCheckURL = server + "/version";
        settings.updateDownloadURL = server + "/download";
        settings.ghostRunUrlUrl = server + "/runs";
        var scoring = Create<ScoreClientCommunication>();

        var player = new GameObject();
        // Set before the camera's first frame; the tests expect the camera to keep the offset from
        // the player that it has at that start.
        Blackboard.playerCharacter = player;
        var camera = Create<TrackPlayerAtConstantOffset>();
        // With the player at the origin, that start offset is (0, 5, -10).
        camera.transform.position = new Vector3(0, 5, -10);
        var spinALittle = Create<SpinALittle>();
        var spinAllAround = Create<SpinAllAround>();
        var musicBar = Create<VolumeScaler>();
        var sfxBar = Create<VolumeScaler>();
        // Only the second bar is switched; the first keeps the default, which the tests read as
        // the music volume.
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
        ShowScores(scoring);
        ShowShape();
    }

    static void ShowScores(ScoreClientCommunication scoring)
    {
        // Runs at most 300 frames of 1/60 s each (about 5 s) until local scores are in and the
        // ghost-run request is cleared; the requests finish on other threads meanwhile.
        for (int frame = 0; frame < 300 && !(scoring.doneReceivingLocalScores && scoring.WwwGhostRunUrl == null); frame++)
        {
            Engine.RunFrame();
        }
        Console.WriteLine("Version on server {0}, update available {1}, download at '{2}', ghost runs at '{3}'{4}", scoring.versionOnServer,
            scoring.updateAvailble, scoring.downloadServerUrl, Blackboard.settings.ghostRunUrl, scoring.thereWasCommunicationError ? "; there was a communication error" : "");
        // Levels are numbered from 1 up to levelCount.
        for (int level = 1; level <= Blackboard.settings.levelCount; level++)
        {
            Console.WriteLine("Level {0}: {1}", level, string.Join(", ",
                ScoreClientCommunication.GetTenBestGlobalScores(level).Select(s => s.name + " " + s.time + " (" + s.ghostFilename + ")")));
        }
    }

    static void ShowShape()
    {
        var shapeObject = new GameObject();
        shapeObject.AddComponent<MeshFilter>();
        var shape = shapeObject.AddComponent<PolygonShape>();
        shape.transform.position = new Vector3(10, 0, 0);
        shape.corners.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 3, 0), new Vector3(2, 1, 0), new Vector3(0, 3, 0) });
        shape.GenerateMesh();
        PrintShape("Shape made", shape);

        // As an editor handle would: drag corner 1 right, add a corner after corner 2, delete corner 4.
        SetControlPoint apply = shape.SetControlPoint;
        // Points are fetched again before each edit, because SetControlPoint changes the corner
        // list and the indices with it.
        var point = shape.GetControlPoints()[1];
        point.ChangedWorldPosition = point.WorldPosition + new Vector3(1, 0, 0);
        point.Trigger();
        apply(point);
        point = shape.GetControlPoints()[2];
        point.type = ControlPointType.add;
        point.MoveTo(new Vector3(3, 3, 0));
        point.Trigger();
        apply(point);
        // After the insert after corner 2, index 4 holds the old corner 3, (2, 1, 0), which this
        // deletes.
        point = shape.GetControlPoints()[4];
        point.type = ControlPointType.delete;
        point.Trigger();
        apply(point);
        PrintShape("Shape edited", shape);

        shape.Extrude();
        PrintShape("Shape extruded", shape);
    }

    static void PrintShape(string what, PolygonShape shape)
    {
        // Each triangle takes three indices, so the triangle count is triangles.Length / 3.
        var mesh = shape.GetComponent<MeshFilter>().sharedMesh;
        Console.WriteLine("{0}: {1} corners ({2}), {3} vertices, {4} triangles", what, shape.corners.Count,
            string.Join(" ", shape.corners), mesh.vertices.Length, mesh.triangles.Length / 3);
    }
}
