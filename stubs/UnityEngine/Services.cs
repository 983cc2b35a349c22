// Stands in for the Unity engine's services: Time, Debug, PlayerPrefs (kept in memory), and WWW and WWWForm,
// which make real HTTP requests through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Moves only when Engine.RunFrame adds a fixed 1/60 s, whereas Unity's Time.time follows
        /// real time since start.
        /// </summary>
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Both write to the process's standard streams, whereas Unity sends them to its console
        /// and log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        static T Get<T>(string key, T unset)
        {
            object value;
            return prefs.TryGetValue(key, out value) && value is T ? (T)value : unset;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>A GET of url, or a form POST when a form is given.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> request;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            request = Task.Run(async () =>
            {
                var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                return await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
            });
        }

        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>The answer's body, or "" after any error.</summary>
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
    }
}
