/*
 * Runs ScoreClientCommunication against a ScoreServer on a free loopback port. Each test gets a
 * fresh server, a reset engine and a Settings pointing at that server. Requests run on other
 * threads, so each check first runs frames until a WWW is done or the client's requests settle.
 * Settings version 5 against the server's 7 makes an update available.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ScoreTests
{
    /// <summary>
    /// A field initializer runs before the constructor, so server.address is ready when the
    /// settings read it.
    /// </summary>
    readonly ScoreServer server = new ScoreServer(FreePort(), "7", "http://127.0.0.1/game.zip");
    readonly Settings settings;

    public ScoreTests()
    {
        Engine.Reset();
        settings = MoverTests.Create<Settings>();
        settings.levelCount = 3;
        settings.versionNumber = 5;
        settings.scoreServerURL = server.address;
        settings.updateCheckURL = server.address + "/version";
        settings.updateDownloadURL = server.address + "/download";
        settings.ghostRunUrlUrl = server.address + "/runs";
    }

    /// <summary>
    /// Port 0 lets the system pick a free port, which is released at once for the server, or left
    /// empty to serve as an unreachable address.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// At most 300 frames of 1/60 s each, about 5 s, run before the final assert fails the test.
    /// </summary>
    static void RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 300 && !done(); frame++)
        {
            Engine.RunFrame();
        }
        Assert.True(done());
    }

    static string Answer(WWW www)
    {
        RunFramesUntil(() => www.isDone);
        return www.text;
    }

    static ScoreClientCommunication StartScoring()
    {
        var scoring = MoverTests.Create<ScoreClientCommunication>();
        // Settled once local scores are in and the version, download and ghost-run requests are
        // all back to null.
        RunFramesUntil(() => scoring.doneReceivingLocalScores && scoring.WwwVersionNumber == null && scoring.WwwDownloadUrl == null && scoring.WwwGhostRunUrl == null);
        return scoring;
    }

    [Fact]
    public void UpdateCheckReadsTheServersVersionAndAddresses()
    {
        var scoring = StartScoring();
        Assert.Equal(7, scoring.versionOnServer);
        Assert.True(scoring.updateAvailble);
        Assert.Equal("http://127.0.0.1/game.zip", scoring.downloadServerUrl);
        Assert.Equal(server.address + "/runs/", settings.ghostRunUrl);
    }

    [Fact]
    public void SentRunsComeBackAsTheLevelsGlobalTopTenAndAsGhostRuns()
    {
        Answer(ScoreClientCommunication.SendRun("Ann", 12.5f, 1, "<run>Ann</run>"));
        Answer(ScoreClientCommunication.SendRun("", 9.25f, 1, "<run>nameless</run>"));
        StartScoring();
        var best = ScoreClientCommunication.GetTenBestGlobalScores(1);
        // An empty name comes back as Mysterio, and 9.25 beats 12.5, so the nameless run is first
        // and its file name fetches the XML sent with it.
        Assert.Equal(new[] { "Mysterio", "Ann" }, best.Select(s => s.name));
        Assert.Equal(new[] { 9.25f, 12.5f }, best.Select(s => s.time));
        Assert.Equal("<run>nameless</run>", Answer(ScoreClientCommunication.FetchGhostRun(best[0].ghostFilename)));
    }

    [Fact]
    public void TimesTravelWithADotOnACommaDecimalLocale()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes 12.5 as 12,5, which the server's invariant parse refuses, so this passes
        // only if the client sends and reads a dot.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Answer(ScoreClientCommunication.SendRun("Ann", 12.5f, 1, "<run/>"));
            StartScoring();
            Assert.Equal(12.5f, ScoreClientCommunication.GetGlobalScore(1, 1).time);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SendRunRefusesALevelOutOfRangeOrAnEmptyRun()
    {
        // A level outside 1 to levelCount (3 here) and an empty run each throw; Assert.Throws
        // needs exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun("Ann", 5, 0, "<run/>"));
        Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun("Ann", 5, 4, "<run/>"));
        Assert.Throws<Exception>(() => ScoreClientCommunication.SendRun("Ann", 5, 1, ""));
    }

    [Fact]
    public void AnUnreachableServerIsACommunicationError()
    {
        // Nothing listens on the freed port, so the requests fail.
        settings.scoreServerURL = "http://127.0.0.1:" + FreePort();
        Assert.True(StartScoring().thereWasCommunicationError);
    }

    [Fact]
    public void LocalScoresKeepTheTenBestFirst()
    {
        for (int time = 12; time >= 1; time--)
        {
            // Scores are added worst first, so only sorting by time puts 1 to 10 in front, and 11
            // and 12 fall out.
            ScoreClientCommunication.AddLocalScore(new ScoreEntry("Ann", time, 3, null, null));
        }
        var best = ScoreClientCommunication.GetTenBestLocalScores(3);
        Assert.Equal(Enumerable.Range(1, 10).Select(t => (float)t), best.Select(s => s.time));
    }

    [Fact]
    public void OverallTopTenMergesLocalAndGlobalCountingSharedScoresOnce()
    {
        Answer(ScoreClientCommunication.SendRun("Ann", 5, 2, "<run/>"));
        Answer(ScoreClientCommunication.SendRun("Bob", 8, 2, "<run/>"));
        ScoreClientCommunication.AddLocalScore(new ScoreEntry("Ann", 5, 2, null, null));
        ScoreClientCommunication.AddLocalScore(new ScoreEntry("Cid", 6, 2, null, null));
        var scoring = StartScoring();
        // Ann's 5 is stored both locally and globally but listed once; Cid's 6 is local only and
        // Bob's 8 global only.
        Assert.Equal(new[] { "Ann", "Cid", "Bob" }, scoring.GetTenBestScoresOverall(2).Select(s => s.name));
    }
}
