// Stand-in for the Unity engine's services: Application, PlayerPrefs, SystemInfo, Debug, Time, Screen, LayerMask, Resources, ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Setting PERSISTENT_DATA_PATH, default ./data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>Setting PLATFORM: Android (default), WebGLPlayer or IPhonePlayer.</summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
        /// <summary>
        /// Always reports a local-network connection, whereas Unity reports the device's actual
        /// connection state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only prints the address to the console, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[browser] open " + url);
        public static void ExternalEval(string script) => Console.WriteLine("[browser] eval " + script);
        /// <summary>
        /// Prints a line and sets a flag for the engine host, whereas Unity shuts the player down.
        /// </summary>
        public static void Quit() { Console.WriteLine("[app] quit"); EngineHost.quitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        /// <summary>
        /// Writes the JSON file on every set, whereas Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void Save() => File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Values));
    }

    public static class SystemInfo
    {
        /// <summary>Setting DEVICE_ID; else an id made on first use and kept in the data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = Environment.GetEnvironmentVariable("DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => EngineHost.FrameStep;
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields that start at 1280 by 720 and can be assigned, whereas Unity's Screen.width
        /// and height are read-only and follow the real display.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(builtIn, layerName);
            return i >= 0 ? i : Array.IndexOf(EngineHost.layerNames, layerName);
        }
    }

    public static class Resources
    {
        /// <summary>Loads a file under Resources/ beside the program; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0) return null;
            var bytes = File.ReadAllBytes(files[0]);
            if (typeof(T) == typeof(TextAsset)) return new TextAsset(System.Text.Encoding.UTF8.GetString(bytes)) { name = path } as T;
            var texture = new Texture2D(1, 1) { name = path };
            texture.LoadImage(bytes);
            if (typeof(T) == typeof(Texture2D)) return texture as T;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100) as T;
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size into persistentDataPath at the end of the frame, as the engine does.</summary>
        public static void CaptureScreenshot(string filename) => EngineHost.AtEndOfFrame(() =>
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), new Texture2D(Screen.width, Screen.height).EncodeToPNG()));
    }
}
