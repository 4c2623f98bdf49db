// Stand-in for UnityEngine's static services: Time, Input, Cursor, Screen, Debug, Application,
// PlayerPrefs (in memory), Resources (read from the build's Resources/ folder), LayerMask, Camera
// (orthographic screen/world mapping) and the coroutine yield types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool down;
        internal static float scroll;
        internal static void Clear() { down = false; scroll = 0; }
        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0 is modelled, so other buttons always return false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }
    }

    public static class Cursor { public static bool visible { get; set; } = true; }

    public static class Screen
    {
        /// <summary>
        /// Settable here with 800 by 600 defaults; Unity's Screen.width and Screen.height are
        /// read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 600;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return _ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { _ints[key] = value; }
        public static void DeleteAll() { _ints.Clear(); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>Loads &lt;path&gt;.prefab, .ogg or .asset from Resources/ next to the build; null if none.</summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var loaded)) return loaded;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
            Object asset = null;
            if (File.Exists(file + ".prefab")) asset = Engine.Prefab(name);
            else if (File.Exists(file + ".ogg")) asset = new AudioClip { name = name };
            else if (File.Exists(file + ".asset"))
            {
                asset = ScriptableObject.CreateInstance(File.ReadAllText(file + ".asset").Trim());
                asset.name = name;
            }
            return asset == null ? null : cache[path] = asset;
        }

        /// <summary>
        /// Does nothing and returns nothing, whereas Unity frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only the two built-in names are known. User layers return -1 here, unlike Unity,
            // which also resolves layers named in the project settings.
            return layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : -1;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Engine.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal double resumeAt;
        internal int frame;
        internal bool done;
    }
}
