// Stand-in for the Unity engine's runtime services: Debug, Application, Resources (files under
// Application.dataPath/Resources), assets (TextAsset, AudioClip, Font, Material), AudioSource (a
// speaker that prints and keeps what it played), TextMesh, MeshRenderer, Camera, Time, Input, Screen,
// PlayerPrefs (in memory), WWW, yield instructions and SceneManager (records the scene asked for).
// The host (a test, the example) sets what a device would: touches, screen size, language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime on plain .NET: each Debug call prints a tagged console line and
    /// hands the text, a stack trace and its LogType to the logMessageReceived subscribers. Device
    /// and engine values are statics that the host sets.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Japanese }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace); }

        private static void Write(object message, LogType type, string stackTrace = null)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + type + "] " + text);
            Application.Raise(text, stackTrace ?? new System.Diagnostics.StackTrace(2, true).ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "AlralioPersistent");

        public static string persistentDataPath
        {
            // Unity's persistentDataPath is read-only; here the host may set it, and each read
            // creates the folder.
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            set { _persistentDataPath = value; }
        }

        /// <summary>
        /// dataPath and systemLanguage can be set here, but both are read-only in Unity.
        /// </summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            return Files<T>(dir).FirstOrDefault(o => o.name == name);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files<T>(Path.Combine(Application.dataPath, "Resources", path)).ToArray();
        }

        private static IEnumerable<T> Files<T>(string dir) where T : Object
        {
            if (!Directory.Exists(dir))
            {
                yield break;
            }
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                bool audio = audioExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
                string name = Path.GetFileNameWithoutExtension(file);
                // Only AudioClip (.wav, .ogg, .mp3) and TextAsset (any other file) load here;
                // other asset types that Unity would load give nothing.
                if (typeof(T) == typeof(AudioClip) && audio)
                {
                    yield return (T)(Object)new AudioClip { name = name };
                }
                else if (typeof(T) == typeof(TextAsset) && !audio)
                {
                    yield return (T)(Object)new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
                }
            }
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
    }

    public class AudioClip : Object { }

    public class Material : Object { }

    public class Font : Object
    {
        public Material material;
    }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        /// <summary>
        /// Prints and records the clip instead of playing a sound as Unity does.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volume = 1)
        {
            Console.WriteLine("[AudioSource] " + name + " plays " + clip.name + " at " + volume);
            played.Add(clip);
        }
    }

    public class Camera : Behaviour { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize;
    }

    public static class Time
    {
        /// <summary>
        /// Writable fields that the host advances; in Unity the engine sets these and only
        /// timeScale is writable.
        /// </summary>
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory and lost when the process ends, unlike Unity, which stores them on disk.
        /// </summary>
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }
    }

    // Only file:// URLs can be read here, in the background as a download runs, taking at least 20 ms;
    // isDone turns true when it ends. Anything else ends with an error. Dispose has nothing to release.
    public class WWW : IDisposable
    {
        private volatile bool done;
        public bool isDone { get { return done; } }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(20);
                try
                {
                    if (!url.StartsWith("file://"))
                    {
                        throw new IOException("no network here: " + url);
                    }
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (Exception e)
                {
                    bytes = new byte[0];
                    error = e.Message;
                }
                done = true;
            });
        }

        public void Dispose() { }
    }

    public class WaitForEndOfFrame { }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects()
        {
            return GameObject.all.Where(g => g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { name = string.Empty };

        /// <summary>
        /// Only records the name; Unity would load the scene.
        /// </summary>
        public static void LoadScene(string sceneName) { active.name = sceneName; }
        public static Scene GetActiveScene() { return active; }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
