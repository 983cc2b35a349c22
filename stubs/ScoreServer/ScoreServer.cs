// A stand-in for the game's score server, which is not rebuilt: it listens on 127.0.0.1 at the port it is
// given and keeps the scores and runs that it is sent in memory. The .php pages are matched by their endings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class ScoreServer
{
    readonly HttpListener listener = new HttpListener();
    readonly List<string[]> scores = new List<string[]>(); // name, time, level, run file
    readonly Dictionary<string, string> runs = new Dictionary<string, string>();
    readonly string version, download;
    public readonly string address;

    /// <summary>Answers /version with version, /download with download and /runs with the base address of the stored runs.</summary>
    public ScoreServer(int port, string version, string download)
    {
        address = "http://127.0.0.1:" + port;
        this.version = version;
        this.download = download;
        listener.Prefixes.Add(address + "/");
        listener.Start();
        Task.Run(Serve);
    }

    /// <summary>Arguments: port, version number, download address.</summary>
    public static void Main(string[] args)
    {
        Console.WriteLine("Score server stand-in at " + new ScoreServer(int.Parse(args[0]), args[1], args[2]).address);
        Thread.Sleep(Timeout.Infinite);
    }

    async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            var answer = Answer(context.Request.Url.AbsolutePath, form);
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? "Not found"));
            context.Response.Close();
        }
    }

    string Answer(string path, System.Collections.Specialized.NameValueCollection form)
    {
        float time;
        if (path == "/version") return version;
        if (path == "/download") return download;
        if (path == "/runs") return address + "/runs/";
        if (path.StartsWith("/runs/")) return runs.GetValueOrDefault(path.Substring("/runs/".Length));
        if (path.EndsWith("sql-connection.php"))
        {
            if (!float.TryParse(form["score"], NumberStyles.Float, CultureInfo.InvariantCulture, out time)) return "Refused: score " + form["score"];
            string file = "-";
            if (form["run"] != null)
            {
                file = "run" + (runs.Count + 1) + ".xml";
                runs[file] = form["run"];
            }
            scores.Add(new[] { form["name"], form["score"], form["level"], file });
            return "Stored " + form["name"] + "'s time " + form["score"] + " on level " + form["level"] + " as " + file;
        }
        if (path.EndsWith("sql-get-scores.php"))
        {
            var best = scores.Where(s => s[2] == form["level"]).OrderBy(s => float.Parse(s[1], CultureInfo.InvariantCulture)).Take(10);
            return "OK\n" + string.Concat(best.Select(s => string.Join(" ", s) + "\n"));
        }
        return null;
    }
}
