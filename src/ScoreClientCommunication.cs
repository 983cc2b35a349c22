/*
 * Talks to the score server and keeps high scores. Start fires three one-shot requests for version
 * number, download URL and ghost-run base URL, and Update polls them and the score transfers every
 * frame. Global scores are fetched level by level into a static table, while local scores live in
 * PlayerPrefs under per-level, per-place keys. Each outgoing form carries an MD5 hash over its
 * fields, and GetTenBestScoresOverall merges the two sorted tables for display.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;


public class ScoreClientCommunication : MonoBehaviour {

    internal WWW runGet;
    internal WWW runSent;
    internal WWW scoreSent;
    internal WWW scoresGet;
    internal WWW WwwGhostRunUrl;
    internal WWW WwwDownloadUrl;
    internal WWW WwwVersionNumber;
    internal int scoresFetchedLevels;
    /// <summary>
    /// Keyed by level number from 1, each holding ten place slots; being static, it is shared by
    /// all instances.
    /// </summary>
    static Dictionary<int, ScoreEntry[]> globalScores;
    List<ScoreEntry> scoresToSend;
    /// <summary>
    /// Splits a server line into name, time, level and a fourth field; the greedy name group
    /// backtracks, so "Some One 12.5 3 x" yields the name "Some One".
    /// </summary>
    Regex scoreParse = new Regex("(.+) ([.0-9]+) ([0-9]+) (.+)");
    internal bool doneReceivingLocalScores = false;
    static string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcedefghijklmnopqrstu1234567890";
    internal bool updateAvailble
    {
        // Before any version reply is stored, PlayerPrefs returns 0, so an update is reported only
        // if the local version number is below 0.
        get { return versionOnServer > Blackboard.settings.versionNumber; }
    }
    internal int versionOnServer
    {
        get { return PlayerPrefs.GetInt("VersionOnServer"); }
        set { PlayerPrefs.SetInt("VersionOnServer", value); }
    }
    internal string downloadServerUrl
    {
        get { return PlayerPrefs.GetString("DownloadServerUrl"); }
        set { PlayerPrefs.SetString("DownloadServerUrl", value); }
    }

    internal bool thereWasCommunicationError = false;

    void Awake()
    {
        Blackboard.scoring = this;
    }
	
    void Start()
    {
        // Builds the table only once; keys run 1 to levelCount, matching the level numbers sent to
        // the server.
        if (globalScores == null)
        {
            globalScores = new Dictionary<int, ScoreEntry[]>();
            for (int i = 0; i < Blackboard.settings.levelCount; i++)
            {
                globalScores[i + 1] = new ScoreEntry[10];
            }
        }
        CheckForUpdates();
    }

	// Update is called once per frame
	void Update () {
        // Each receive step acts only when its request has finished, then clears it, so it handles
        // each reply once.
        VersionNumberReceive();
        DownloadUrlReceive();
        GhostRunUrlReceive();
        DoScoreTransfers();
    }

    void CheckForUpdates()
    {
        WwwVersionNumber = new WWW(Blackboard.settings.updateCheckURL);
        WwwDownloadUrl = new WWW(Blackboard.settings.updateDownloadURL);
        WwwGhostRunUrl = new WWW(Blackboard.settings.ghostRunUrlUrl);
    }

    private void VersionNumberReceive()
    {
        if (WwwVersionNumber != null && WwwVersionNumber.isDone)
        {
            int result;
            // A reply that isn't an integer leaves the stored version unchanged, but the request
            // is still dropped.
            if (int.TryParse(WwwVersionNumber.text.Trim(), out result))
            {
                versionOnServer = result;
            }

            WwwVersionNumber = null;
        }
    }

    private void DownloadUrlReceive()
    {
        if (WwwDownloadUrl != null && WwwDownloadUrl.isDone)
        {
            downloadServerUrl = WwwDownloadUrl.text.Trim();
            WwwDownloadUrl = null;
        }
    }

    private void GhostRunUrlReceive()
    {
        if (WwwGhostRunUrl != null && WwwGhostRunUrl.isDone)
        {
            Blackboard.settings.ghostRunUrl = WwwGhostRunUrl.text.Trim();
            WwwGhostRunUrl = null;
        }
    }

    public static string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        // Each byte becomes two lowercase hex digits, so the 16-byte MD5 digest gives a
        // 32-character string.
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Both overloads prepend the same fixed prefix and join the fields without separators, the
    /// level as decimal text.
    /// </summary>
    private static string CalculateHash(string name, string time, int level)
    {
        return CalculateMD5Hash("<SCORE_HASH_SALT>" + name + time + level);
    }

    private static string CalculateHash(string name, string time, int level, string run)
    {
        return CalculateMD5Hash("<SCORE_HASH_SALT>" + name + time + level + run);
    }

    private void StartSendingHighScore(ScoreEntry score)
    {
        // Entries without a name or with a near-zero time are dropped silently; an empty name is
        // replaced before hashing so the hash matches the sent name.
        if (score.name == null || score.time < 0.001f) { return; }
        if (score.name.Length == 0)
        {
            score.name = "Mysterio";
        }

        WWWForm f = new WWWForm();
        f.AddField("name", score.name);
        // Invariant culture keeps a dot as decimal separator, so the hashed text equals the sent
        // text.
        f.AddField("score", score.time.ToString(CultureInfo.InvariantCulture));
        f.AddField("level", score.level);
        f.AddField("hash", CalculateHash(score.name, score.time.ToString(CultureInfo.InvariantCulture), score.level));
        scoreSent = new WWW(Blackboard.settings.scoreServerURL + "/functions/frack_grenade_-_sql-connection.php", f);
    }

    /// <summary>
    /// The fetch form carries the same fields as a submission, filled with random name and score
    /// strings and a hash computed over them in the same way.
    /// </summary>
    private void StartFetchingHighScores(int level)
    {
        WWWForm f = new WWWForm();
        string name = GenerateRandomName(20);
        string sc = GenerateRandomName(10);
        f.AddField("name", name);
        f.AddField("score", sc);
        f.AddField("level", level);
        f.AddField("hash", CalculateHash(name, sc, level));
        scoresGet = new WWW(Blackboard.settings.scoreServerURL + "/functions/frack_grenade_-_sql-get-scores.php", f);
    }

    public static WWW FetchGhostRun(string filename)
    {
        Debug.Log("Loading ghost run from url: " + Blackboard.settings.ghostRunUrl + filename);
        return new WWW(Blackboard.settings.ghostRunUrl + filename);
    } 

    private void StartFetchingGhostRun(string filename)
    {
        runGet = FetchGhostRun(filename);
    }

    public static WWW SendRun(string playerName, float time, int level, string run)
    {
        // Unlike StartSendingHighScore, invalid input throws instead of returning; the level must
        // lie in 1 to levelCount.
        if (playerName == null || time < 0.001f || run == null || run.Length == 0 || level < 1 || level > Blackboard.settings.levelCount) { throw new System.Exception("Invalid parameters. Name: " + playerName + ", time: " + time + ", run: " + (run != null ? "len(" + run.Length + ")" : "null") + ", level: " + level); }
        if (playerName.Length == 0)
        {
            playerName = "Mysterio";
        }
        WWWForm f = new WWWForm();
        f.AddField("name", playerName);
        f.AddField("score", time.ToString(CultureInfo.InvariantCulture));
        f.AddField("level", level);
        f.AddField("run", run);
        // The hash covers name, time and level but not the run text.
        f.AddField("hash", CalculateHash(playerName, time.ToString(CultureInfo.InvariantCulture), level));
        return new WWW(Blackboard.settings.scoreServerURL + "/functions/frack_grenade_-_sql-connection.php", f);
    }

    private void StartSendingRun(string name, float time, int level, string run)
    {
        runSent = SendRun(name, time, level, run);
    }

    private string GenerateRandomName(int length)
    {
        StringBuilder sb = new StringBuilder(length);
        for (int i = 0; i < length; ++i)
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays inside
            // the character pool.
            sb.Append(characters[Random.Range(0, characters.Length)]);
        }
        return sb.ToString();
    }
    /// <summary>
    /// Keeps at most one score send and one score fetch in flight: a finished request is handled
    /// and cleared on one frame, and the next starts on a later frame.
    /// </summary>
    private void DoScoreTransfers()
    {
        if (scoreSent == null)
        {
            if (scoresToSend != null && scoresToSend.Count > 0)
            {
                var score = scoresToSend[0];
                scoresToSend.RemoveAt(0);
                StartSendingHighScore(score);
            }
        }
        else if (scoreSent.isDone)
        {
            ScoreSent(scoreSent.text);
            scoreSent = null;
        }
        if (scoresGet == null)
        {
            // Levels are fetched in order from 1; with 3 levels the counter goes 1, 2, 3, and the
            // done flag is set on the frame after the third reply is parsed.
            if (scoresFetchedLevels < Blackboard.settings.levelCount)
            {
                scoresFetchedLevels++;
                StartFetchingHighScores(scoresFetchedLevels);
            }
            else
            {
                doneReceivingLocalScores = true;
            }
        }
        else if(scoresGet.isDone)
        {
            ParseScores(scoresGet.text);
            scoresGet = null;
        }

        if (runGet != null && runGet.isDone)
        {
            Blackboard.settings.ghostReplayXml = runGet.text;
            runGet = null;
        }
    }

    void ScoreSent(string report)
    {
        Debug.Log("Scores sent. Received: " + report);
    }

    void ParseScores(string scoreText)
    {
        const string prefixOK = "OK";
        // Any reply not starting with OK marks a communication error and leaves the table
        // untouched.
        if (!scoreText.StartsWith(prefixOK))
        {
            thereWasCommunicationError = true;
            Debug.LogError(scoreText);
            return;
        }
        // Empty lines are removed before indexing, so with OK on the first line the first score
        // line has index 1 and fills place 1; an index above 10 makes SetGlobalScore throw.
        var lines = scoreText.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
         {
            var line = lines[i];
            if (line == prefixOK)
            {
                continue;
            }
            var matches = scoreParse.Matches(line);
            // A line that doesn't fit the pattern is skipped, yet still uses up a place index.
            if (matches.Count == 1)
            {
                var name = matches[0].Groups[1].Value;
                float time = 0f;
                float.TryParse(matches[0].Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out time);
                int level = 0;
                int.TryParse(matches[0].Groups[3].Value, out level);
                // The row's own level field, not the requested level, picks the table entry it is
                // written to.
                SetGlobalScore(i, new ScoreEntry( name, time, level, matches[0].Groups[4].Value, null));
            }
        }
    }

    public static ScoreEntry GetGlobalScore(int level, int place)
    {
        if (place < 1 || place > 10) { throw new System.ArgumentOutOfRangeException("Place was " + place); }
        return globalScores[level][place - 1];
    }

    public static ScoreEntry GetLocalScore(int level, int place)
    {
        // A slot never written reads back as empty strings and a time of 0, which callers treat as
        // no score.
        return new ScoreEntry()
        {
            name  = PlayerPrefs.GetString("Local_Level" + level + "_Place" + place + "_Name"),
            time  = PlayerPrefs.GetFloat ("Local_Level" + level + "_Place" + place + "_Time"),
            level = level,
            ghostXml = PlayerPrefs.GetString("Local_Level" + level + "_Place" + place + "_Run")
        };
    }

    static void SetGlobalScore(int place, ScoreEntry se)
    {
        if (place < 1 || place > 10) { throw new System.ArgumentOutOfRangeException("Place was " + place); }
        globalScores[se.level][place - 1] = se;
    }
    static void SetLocalScore(int place, ScoreEntry se)
    {
        PlayerPrefs.SetString("Local_Level" + se.level + "_Place" + place + "_Name", se.name);
        PlayerPrefs.SetFloat ("Local_Level" + se.level + "_Place" + place + "_Time", se.time);
        PlayerPrefs.SetString("Local_Level" + se.level + "_Place" + place + "_Run", se.ghostXml);
    }
    static void SetLocalScoreEmpty(int place, int level)
    {
        PlayerPrefs.SetString("Local_Level" + level + "_Place" + place + "_Name", null);
        PlayerPrefs.SetFloat ("Local_Level" + level + "_Place" + place + "_Time", 0);
        PlayerPrefs.SetString("Local_Level" + level + "_Place" + place + "_Run", null);
    }

    /// <summary>
    /// Gets the 10 best scores, sorted so that the first element is the best time. If both player and global currently have same score, only includes it once.
    /// </summary>
    internal List<ScoreEntry> GetTenBestScoresOverall(int level)
    {
        // Merges the local and global lists, each sorted fastest first, by moving a cursor through
        // each and taking the faster head on each of ten steps.
        List<ScoreEntry> scores = new List<ScoreEntry>(10);
        int localPlace = 1;
        int globalPlace = 1;
        for (int i = 1; i <= 10; i++)
        {
            var globalScore = GetGlobalScore(level, globalPlace);
            var localScore = GetLocalScore(level, localPlace);
            // When both heads are empty, both cursors advance and nothing is added, so the result
            // can hold fewer than ten entries.
            if (globalScore.time < 0.001f && localScore.time < 0.001f)
            {
                localPlace++;
                globalPlace++;
            }
            else if (Mathf.Abs(localScore.time - globalScore.time) < 0.0001f && localScore.name == globalScore.name)
            {
                // The same name and time on both sides counts once, taken from the local copy.
                localPlace++;
                globalPlace++;
                scores.Add(localScore);
            }
            else if (localScore.time > 0.001f && (localScore.time < globalScore.time || globalScore.time < 0.001f))
            {
                // A local time wins if it is set and either faster or facing an empty global slot:
                // local 12.0 against global 15.0 adds the local entry and leaves the global cursor
                // in place.
                localPlace++;
                scores.Add(localScore);
            }
            else
            {
                // Otherwise the global entry is taken, including when the local slot is empty.
                globalPlace++;
                scores.Add(globalScore);
            }
        }
        return scores;
    }

    internal static List<ScoreEntry> GetTenBestLocalScores(int level)
    {
        List<ScoreEntry> scores = new List<ScoreEntry>(10);
        for (int i = 1; i <= 10; i++)
        {
            var localScore = GetLocalScore(level, i);
            if (localScore.time > 0.000001f)
            {
                scores.Add(localScore);
            }
        }
        return scores;
    }

    internal static List<ScoreEntry> GetTenBestGlobalScores(int level)
    {
        List<ScoreEntry> scores = new List<ScoreEntry>(10);
        for (int i = 1; i <= 10; i++)
        {
            var score = GetGlobalScore(level, i);
            if (score.time > 0.000001f)
            {
                scores.Add(score);
            }
        }
        return scores;
    }

    static void SetLocalScores(int level, List<ScoreEntry> scores)
    {
        // Sorts ascending by time and writes ten slots; entries past the tenth are discarded and
        // missing ones cleared.
        scores.Sort((ScoreEntry a, ScoreEntry b) => { return a.time.CompareTo(b.time); });
        for (int i = 0; i < 10; i++)
        {
            if (i < scores.Count)
            {
                SetLocalScore(i + 1, scores[i]);
            }
            else
            {
                SetLocalScoreEmpty(i + 1, level);
            }
        }
    }

    /// <summary>
    /// Appends the new score to the current local list and rewrites it; with ten stored and a new
    /// time slower than all of them, it sorts to index 10 and is not kept.
    /// </summary>
    internal static void AddLocalScore(ScoreEntry score)
    {
        var scores = GetTenBestLocalScores(score.level);
        scores.Add(score);
        SetLocalScores(score.level, scores);
    }
}
