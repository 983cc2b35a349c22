public struct ScoreEntry
{
    public string name;
    public float time;
    public int level;
    /// <summary>The run's file name on the score server, as FetchGhostRun takes it.</summary>
    public string ghostFilename;
    public string ghostXml;

    public ScoreEntry(string name, float time, int level, string ghostFilename, string ghostXml)
    {
        this.name = name;
        this.time = time;
        this.level = level;
        this.ghostFilename = ghostFilename;
        this.ghostXml = ghostXml;
    }
}
