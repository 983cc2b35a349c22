/*
 * Drives the movement scripts through Engine.RunFrame and checks their transforms: spin size and
 * axis, the tracking offset, and the volume bar scales. The constructor resets the engine, so each
 * test starts with no components and Time.time at 0. Parallel runs are off because Engine, Time
 * and Blackboard are static and shared.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MoverTests
{
    public MoverTests()
    {
        Engine.Reset();
    }

    internal static T Create<T>() where T : Component, new()
    {
        return new GameObject().AddComponent<T>();
    }

    [Fact]
    public void SpinAllAroundTurnsTwoDegreesAFrameAboutItsChangingAxis()
    {
        var spinner = Create<SpinAllAround>();
        for (int frame = 0; frame < 3; frame++)
        {
            var before = spinner.transform.rotation;
            float t = Time.time;
            Engine.RunFrame();
            // Inverse(before) * after is this frame's turn; a unit quaternion's w is the cosine of
            // half its angle, so cos(π/180) means 2 degrees.
            var turn = Quaternion.Inverse(before) * spinner.transform.rotation;
            Assert.Equal(Math.Cos(Math.PI / 180), turn.w, 4);
            // The axis is in the ratio t : 2t + 120 : 3t + 240 for the time t before the frame; at
            // t = 0, x/y is 0 and z/y is 2.
            Assert.Equal(t / (t * 2 + 120), turn.x / turn.y, 4);
            Assert.Equal((t * 3 + 240) / (t * 2 + 120), turn.z / turn.y, 4);
        }
    }

    [Fact]
    public void SpinALittleChangesItsRotationOverTime()
    {
        var spinner = Create<SpinALittle>();
        Engine.RunFrame();
        var first = spinner.transform.rotation;
        Engine.RunFrame();
        Assert.NotEqual(first, spinner.transform.rotation);
    }

    [Fact]
    public void TrackPlayerKeepsItsStartOffsetAndStaysPutWithoutAPlayer()
    {
        var player = new GameObject();
        player.transform.position = new Vector3(1, 2, 3);
        Blackboard.playerCharacter = player;
        var camera = Create<TrackPlayerAtConstantOffset>();
        camera.transform.position = new Vector3(0, 5, -10);
        Engine.RunFrame();
        player.transform.position = new Vector3(5, 2, 4);
        Engine.RunFrame();
        // The start offset is (0, 5, -10) - (1, 2, 3) = (-1, 3, -13), so a player at (5, 2, 4)
        // puts the camera at (4, 5, -9).
        Assert.Equal(new Vector3(4, 5, -9), camera.transform.position);

        // With playerCharacter null, the camera must keep its last position even though the old
        // player object moves.
        Blackboard.playerCharacter = null;
        player.transform.position = new Vector3(9, 9, 9);
        Engine.RunFrame();
        Assert.Equal(new Vector3(4, 5, -9), camera.transform.position);
    }

    [Fact]
    public void VolumeScalerBarsTakeTheirVolumes()
    {
        var settings = Create<Settings>();
        settings.volumeMusic = 0.8f;
        settings.volumeSfx = 0.3f;
        var musicBar = Create<VolumeScaler>();
        var sfxBar = Create<VolumeScaler>();
        sfxBar.isMusicBar = false;
        Engine.RunFrame();
        Assert.Equal(0.8f, musicBar.transform.localScale.x);
        Assert.Equal(0.3f, sfxBar.transform.localScale.x);
    }
}
