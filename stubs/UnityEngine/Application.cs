// Stand-in for Unity's Application, level loading, Resources, PlayerPrefs and WWW. A level is the
// scene the host registered for its name; data lives under persistentDataPath, taken from the
// PERSISTENT_DATA_PATH environment variable; WWW reads http(s) and file:// addresses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        public static string persistentDataPath =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program")).FullName;

        /// <summary>Destroys every object not kept by DontDestroyOnLoad and builds the level.</summary>
        public static void LoadLevel(string name)
        {
            foreach (var g in UnityHost.objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
                UnityHost.Kill(g);
            loadedLevelName = name;
            UnityHost.Build(name);
        }

        /// <summary>The level loads at the end of the next frame, which sees the progress at 1.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { level = name, startFrame = UnityHost.frameCount };
            UnityHost.loads.Add(op);
            return op;
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        public static void Quit() => UnityHost.quit = true;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        internal int startFrame;
        public float progress { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones too, in an array of that type.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = UnityHost.objects.SelectMany(g => g.components.Prepend<Object>(g))
                .Where(o => type.IsInstanceOfType(o)).ToArray();
            var typed = (Object[])Array.CreateInstance(type, found.Length);
            found.CopyTo(typed, 0);
            return typed;
        }

        /// <summary>A text asset from the Resources folder beside the program, by name without extension.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.GetFiles(dir, path + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    /// <summary>Kept as key=value lines in a file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values => values ?? (values = File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>());

        internal static void Forget() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue) => HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>A download: http(s) through HttpClient, file:// from disk.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task download = Task.CompletedTask;
        byte[] data;

        public string error { get; private set; }

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                    download = client.GetByteArrayAsync(url).ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                            error = t.Exception.InnerException.Message;
                        else
                            data = t.Result;
                    });
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        internal bool isDone => download.IsCompleted;
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
        public Texture2D texture => new Texture2D { data = data };

        public void Dispose() => data = null;
    }
}
