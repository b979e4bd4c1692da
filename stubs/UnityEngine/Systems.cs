// Stand-in for the Unity engine's services (UnityEngine: Time, Input, KeyCode, PlayerPrefs, Application,
// Debug, Resources, QualitySettings, Screen, the inspector attributes; UnityEngine.SceneManagement).
// Not Unity: a plain replacement that lets the game's scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        static double now, fixedNow, unscaledNow, accumulator;
        static float delta, unscaledDelta;
        static bool inFixed;

        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static double timeAsDouble => inFixed ? fixedNow : now;
        public static float time => (float)timeAsDouble;
        public static float fixedTime => (float)fixedNow;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledTime => (float)unscaledNow;
        /// <summary>
        /// This equals unscaledTime and advances only when a frame begins, while Unity's
        /// realtimeSinceStartup is wall-clock time that also moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledNow;

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = accumulator = 0;
            delta = unscaledDelta = 0;
            inFixed = false;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDelta = EngineHost.FrameTime;
            unscaledNow += unscaledDelta;
            delta = Math.Min(unscaledDelta * timeScale, maximumDeltaTime);
            now += delta;
            accumulator += delta;
        }

        internal static bool NextFixedStep()
        {
            if (accumulator < fixedDeltaTime - 1e-7) { inFixed = false; return false; }
            accumulator -= fixedDeltaTime;
            fixedNow += fixedDeltaTime;
            inFixed = true;
            return true;
        }

        internal static void EndFixedSteps() { inFixed = false; }
    }

    /// <summary>
    /// Members take consecutive values from zero, unlike Unity's KeyCode, whose values follow
    /// character codes (Backspace is 8, Space 32, A 97).
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2
    }

    // Input's state is set by the host (EngineHost); "down" and "up" compare it with the previous frame.
    public static class Input
    {
        internal static Dictionary<string, bool> keys = new Dictionary<string, bool>(), buttons = new Dictionary<string, bool>();
        internal static HashSet<string> prevKeys = new HashSet<string>(), prevButtons = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string[] joysticks = new string[0];
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get; internal set; }

        internal static void Reset()
        {
            keys.Clear(); buttons.Clear(); prevKeys.Clear(); prevButtons.Clear(); axes.Clear();
            joysticks = new string[0];
            mousePosition = Vector3.zero;
            touchCount = 0;
        }

        internal static void Set(Dictionary<string, bool> d, string key, bool down) => d[key] = down;
        internal static void EndFrame()
        {
            prevKeys = new HashSet<string>(keys.Where(k => k.Value).Select(k => k.Key));
            prevButtons = new HashSet<string>(buttons.Where(k => k.Value).Select(k => k.Key));
        }

        static bool Now(Dictionary<string, bool> d, string k) => d.TryGetValue(k, out var v) && v;

        public static bool GetKey(KeyCode key) => Now(keys, key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !prevKeys.Contains(key.ToString());
        /// <summary>
        /// A button the host never set reads as not pressed here, while Unity throws an
        /// ArgumentException for a button not defined in the input manager.
        /// </summary>
        public static bool GetButton(string name) => Now(buttons, name);
        public static bool GetButtonDown(string name) => GetButton(name) && !prevButtons.Contains(name);
        public static bool GetButtonUp(string name) => !GetButton(name) && prevButtons.Contains(name);
        /// <summary>
        /// This returns the value exactly as the host set it, or 0 for an unknown axis, while Unity
        /// smooths keyboard axes with sensitivity and gravity and throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        public static bool GetMouseButton(int button) => Now(keys, "mouse" + button);
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !prevKeys.Contains("mouse" + button);
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();
    }

    // Kept on disk as a JSON file in the host's data folder, written on each change.
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Load(string path)
        {
            file = path;
            values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values)); }
        static void Put(string key, string value) { values[key] = value; Save(); }
        static string Get(string key, char type) => values.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Put(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        // The host chooses the platform the game runs on, and whether it runs in the editor.
        public static RuntimePlatform platform { get; set; }
        public static bool isEditor { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Nothing is opened: the address is only appended to EngineHost.OpenedUrls, while Unity
        /// hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);

        internal static void Reset(string dataFolder)
        {
            persistentDataPath = dataFolder;
            platform = RuntimePlatform.LinuxPlayer;
            isEditor = false;
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log.Add("Log: " + message);
        /// <summary>
        /// The context object is ignored, while Unity uses it to highlight that object when the
        /// console entry is selected.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => EngineHost.Log.Add("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => EngineHost.Log.Add("Exception: " + e);
    }

    // Loads the project's own resources: Resources/<path>.prefab next to the game, a Unity text prefab
    // of one object whose documents name its components.
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        static Resources() { EngineHost.resetHooks.Add(loaded.Clear); }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>
        /// Only the object's name and its component types are read, and serialized field values in
        /// the file are not applied; component types outside the UnityEngine namespace are skipped,
        /// while Unity restores the whole prefab as saved.
        /// </summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var cached)) return cached;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file)) return null;
            GameObject go = null;
            var types = new List<Type>();
            var lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("--- ") || i + 1 >= lines.Length) continue;
                var kind = lines[i + 1].TrimEnd(':');
                if (kind == "GameObject")
                    go = EngineHost.Prefab(lines.Skip(i).First(l => l.Trim().StartsWith("m_Name:")).Split(':')[1].Trim());
                else if (kind != "Transform" && typeof(Object).Assembly.GetType("UnityEngine." + kind) is Type t)
                    types.Add(t);
            }
            foreach (var t in types) go.AddComponent(t);
            return loaded[path] = go;
        }
    }

    // Reads the project's layer names from ProjectSettings/TagManager.asset next to the game.
    internal static class ProjectSettings
    {
        internal static void Load()
        {
            var builtIn = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
            for (int i = 0; i < 32; i++) LayerMask.names[i] = i < builtIn.Length ? builtIn[i] : null;
            var file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
            if (!File.Exists(file)) return;
            var lines = File.ReadAllLines(file).SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-")).ToArray();
            for (int i = 0; i < lines.Length && i < 32; i++)
            {
                var n = lines[i].Trim().Substring(1).Trim();
                LayerMask.names[i] = n == "" ? null : n;
            }
        }
    }

    public static class QualitySettings
    {
        static int level;
        /// <summary>
        /// These six names are fixed here, while Unity takes its quality levels from the project's
        /// quality settings.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored, and only the stored index changes.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        internal static void Reset() { level = names.Length - 1; }
    }

    public static class Screen
    {
        /// <summary>
        /// The host can set this size, while Unity's Screen.width and height are read-only and
        /// report the real window.
        /// </summary>
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 600;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TextAreaAttribute : PropertyAttribute { }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute(float height = 8) { this.height = height; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped, while Unity keeps it in an oldName property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int handle { get; }
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.Data(handle)?.name;
        public int buildIndex => SceneManager.Data(handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.IsLoaded(handle);
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.objects.Where(g => !g.destroyed && !g.isAsset && g.sceneHandle == h && g.transform.parent == null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class SceneData { public int handle, buildIndex; public string name; public bool loaded; }
        internal const int DontDestroyOnLoadHandle = -1;
        static List<SceneData> scenes = new List<SceneData>();
        static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        static readonly List<Action> operations = new List<Action>();
        static int activeHandle, loadingHandle, nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            buildScenes.Clear();
            operations.Clear();
            scenes = new List<SceneData>
            {
                new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true },
                new SceneData { handle = 1, name = "Untitled", buildIndex = -1, loaded = true },
            };
            activeHandle = 1;
            loadingHandle = 0;
            nextHandle = 2;
        }

        internal static SceneData Data(int handle) => scenes.FirstOrDefault(s => s.handle == handle);
        internal static bool IsLoaded(int handle) => Data(handle)?.loaded == true;
        internal static int NewObjectScene => loadingHandle != 0 ? loadingHandle : activeHandle;
        internal static void AddBuildScene(string name, Action build) => buildScenes.Add((name, build));

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.loaded && s.name == name && s.handle != DontDestroyOnLoadHandle)?.handle ?? 0);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == DontDestroyOnLoadHandle) return false;
            activeHandle = scene.handle;
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (!scene.isLoaded) throw new ArgumentException("Scene to move to is invalid.");
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            foreach (var g in Engine.Tree(go)) g.sceneHandle = scene.handle;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(buildScenes.FindIndex(s => s.name == sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(sceneBuildIndex, mode, "#" + sceneBuildIndex);

        static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string label)
        {
            if (index < 0 || index >= buildScenes.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            operations.Add(() => Load(index, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// Any loaded scene can be queued for unloading here, even the only one loaded, while Unity
        /// refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            operations.Add(() => { Unload(Data(scene.handle)); op.Complete(); });
            return op;
        }

        internal static void ProcessOperations()
        {
            var ops = operations.ToArray();
            operations.Clear();
            foreach (var op in ops) op();
        }

        static void Load(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Where(s => s.loaded && s.handle != DontDestroyOnLoadHandle).ToArray()) Unload(s);
            var data = new SceneData { handle = nextHandle++, name = buildScenes[index].name, buildIndex = index, loaded = true };
            scenes.Add(data);
            if (mode == LoadSceneMode.Single || activeHandle == 0) activeHandle = data.handle;
            loadingHandle = data.handle;
            try { EngineHost.Build(buildScenes[index].build); }
            finally { loadingHandle = 0; }
            op.Complete();
            sceneLoaded?.Invoke(new Scene(data.handle), mode);
        }

        static void Unload(SceneData s)
        {
            if (s == null || !s.loaded) return;
            foreach (var root in new Scene(s.handle).GetRootGameObjects()) Engine.DestroyNow(root);
            Engine.objects.RemoveAll(g => g.destroyed);
            s.loaded = false;
            if (activeHandle == s.handle) activeHandle = scenes.FirstOrDefault(x => x.loaded && x.handle > 0)?.handle ?? 0;
            sceneUnloaded?.Invoke(new Scene(s.handle));
        }
    }
}
