// Stand-in for Unity's runtime services: clock, log, application, screen, input set by the host,
// PlayerPrefs kept in a file, WWW over HTTP, Resources read from the Resources folder, JsonUtility,
// and AndroidJavaClass calling the stubs' class of the same full name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum SystemLanguage
    {
        English,
        Russian,
        Unknown
    }

    public static class Application
    {
        public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhotoEditor");

        /// <summary>From the machine's locale (LANG), as the device's language.</summary>
        public static SystemLanguage systemLanguage
        {
            // A non-empty LC_ALL wins over LANG. An empty or C locale counts as English and every
            // other language gives Unknown, while Unity reports the device language from a much
            // longer enum.
            get
            {
                var lang = Environment.GetEnvironmentVariable("LC_ALL") is string all && all != "" ? all : Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ru") ? SystemLanguage.Russian : lang.StartsWith("en") || lang == "" || lang.StartsWith("C") ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            // The stub only prints the address, where Unity opens it.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            // Unity closes the program, but this stub prints a line and raises
            // Engine.QuitRequested instead.
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    /// <summary>One mouse (one finger) and key presses, set by the host between frames.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButton;
        private static int _keyFrame = -1;
        private static KeyCode _key;

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseButton;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == _key && _keyFrame == Time.frameCount;
        }

        /// <summary>Host side: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _key = key;
            _keyFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            mouseButton = false;
            _keyFrame = -1;
        }
    }

    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) ? v.GetInt32() : 0;

        public static void SetInt(string key, int value)
        {
            // Every SetInt rewrites the whole file at once, while Unity keeps changes in memory
            // until PlayerPrefs.Save or quit.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task _task;

        public string text { get; private set; } = "";

        public WWW(string url)
        {
            _task = Task.Run(async () =>
            {
                try
                {
                    text = await Client.GetStringAsync(url);
                }
                catch (Exception)
                {
                }
            });
            Engine.AddPending(_task);
        }

        public override bool keepWaiting => !_task.IsCompleted;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Reads the Resources folder beside the program. Sprites import at one pixel per unit.</summary>
    public static class Resources
    {
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Every type but TextAsset is built as a Sprite. Asking for another type therefore
            // throws an InvalidCastException here, where Unity gives null.
            return file == null ? null : (T)LoadFile(file, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray()
                : new T[0];
        }

        private static Object LoadFile(string file, Type type)
        {
            if (type == typeof(TextAsset))
            {
                return new TextAsset { text = File.ReadAllText(file), name = Path.GetFileNameWithoutExtension(file) };
            }
            var tex = new Texture2D(2, 2);
            tex.LoadImage(File.ReadAllBytes(file));
            tex.name = Path.GetFileNameWithoutExtension(file);
            var sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1f);
            sprite.name = tex.name;
            return sprite;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>Calls the static method of the stubs' class whose full name is the Java class name.</summary>
    public class AndroidJavaClass
    {
        private readonly Type _type;

        public AndroidJavaClass(string className)
        {
            _type = typeof(AndroidJavaClass).Assembly.GetType(className, true);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            _type.GetMethod(methodName).Invoke(null, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)_type.GetMethod(methodName).Invoke(null, args);
        }
    }

    public static class Gizmos
    {
        /// <summary>
        /// The stub has an empty body and draws nothing, where Unity draws the wire sphere in the
        /// scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
