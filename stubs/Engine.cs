// Stand-in for the Unity engine (UnityEngine): the frame loop, scenes and prefabs, Application, Time, Screen,
// PlayerPrefs, Debug and Resources. EngineLoop is the stand-in's own driver, used by host/ and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly List<KeyValuePair<int, bool>> pendingLoads = new List<KeyValuePair<int, bool>>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static readonly List<string> logLines = new List<string>();
        private static readonly List<string> soundLines = new List<string>();
        private static int printedLog, printedSounds;
        private static bool building;

        public static bool quitRequested { get; internal set; }
        public static IList<string> log { get { return logLines; } }
        // Lines the host adds to the text screen after the GUI (the rockets of a network duel).
        public static Action<StringBuilder> describeScene;

        public static void registerScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static GameObject registerPrefab(string name, Action<GameObject> build)
        {
            GameObject.prefabMode = true;
            try
            {
                GameObject root = new GameObject(name);
                build(root);
                prefabs[name] = root;
                return root;
            }
            finally { GameObject.prefabMode = false; }
        }

        public static GameObject prefab(string name) { return prefabs[name]; }

        public static void registerResource(string path, Object resource) { resources[path] = resource; }

        // Forgets every scene object and all engine state, keeps the registered scenes, prefabs and resources.
        public static void reset()
        {
            foreach (GameObject go in GameObject.scene.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            GameObject.scene.Clear();
            pendingLoads.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            logLines.Clear();
            soundLines.Clear();
            printedLog = printedSounds = 0;
            quitRequested = false;
            Time.reset();
            Application.loadedLevel = -1;
            Application.loadedLevelName = "";
            Screen.width = 1024;
            Screen.height = 768;
            PlayerPrefs.reload();
            resetGui();
            resetPhysics();
            resetNetwork();
            GoogleMobileAds.Api.BannerView.reset();
            Social.reset();
        }

        // Hooks the other parts of the stand-in fill in (Gui.cs, Physics.cs, Network.cs).
        static partial void resetGui();
        static partial void resetPhysics();
        static partial void resetNetwork();
        static partial void networkPoll();
        static partial void physicsStep();
        static partial void beforeGui();
        static partial void endFrameInput();
        static partial void renderGui(StringBuilder sb);

        // The build's first scene starts the game as the player does; any other scene is reached by a level load.
        public static void loadFirstScene(string name)
        {
            int index = sceneIndex(name);
            if (index < 0) throw new ArgumentException("no scene " + name);
            loadNow(index, false, index > 0);
        }

        public static void run(int frames)
        {
            for (int i = 0; i < frames && !quitRequested; i++) frame();
        }

        public static void wait(float seconds) { run((int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4)); }

        public static void frame()
        {
            Time.advance();
            networkPoll();
            GoogleMobileAds.Api.BannerView.deliverLoads();
            while (pendingLoads.Count > 0)
            {
                KeyValuePair<int, bool> load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                loadNow(load.Key, load.Value, !load.Value);
            }
            forEachBehaviour(b =>
            {
                if (!b.started) { b.started = true; send(b, "Start"); }
            }, true);
            if (Time.timeScale > 0)
            {
                // Unity runs FixedUpdate zero or several times per rendered frame, depending on
                // elapsed time; this stub runs it exactly once per frame while timeScale is
                // positive.
                sendToAll("FixedUpdate");
                physicsStep();
                stepCoroutines(true);
            }
            sendToAll("Update");
            stepCoroutines(false);
            sendToAll("LateUpdate");
            beforeGui();
            // Unity calls OnGUI several times a frame, once per GUI event such as layout and
            // repaint; this stub sends it only once.
            sendToAll("OnGUI");
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value > Time.exactTime + 1e-6) continue;
                Object obj = pendingDestroys[i].Key;
                pendingDestroys.RemoveAt(i--);
                destroyNow(obj);
            }
            endFrameInput();
        }

        private static void forEachBehaviour(Action<MonoBehaviour> action, bool notStartedToo)
        {
            foreach (GameObject go in GameObject.scene.ToArray())
            {
                if (go.destroyed || go.dying || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.dying || !b.enabled || !b.awoken || (!b.started && !notStartedToo)) continue;
                    if (!go.activeInHierarchy || go.dying) break;
                    action(b);
                }
            }
        }

        internal static void sendToAll(string message, params object[] args)
        {
            forEachBehaviour(b => send(b, message, args), false);
        }

        internal static bool send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = findMessage(b.GetType(), message);
            if (method == null) return false;
            try
            {
                object[] parameters = method.GetParameters().Length == 0 ? null : args;
                IEnumerator routine = method.Invoke(b, parameters) as IEnumerator;
                if (routine != null) startCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                logException(b.GetType().Name + "." + message, e.InnerException);
            }
            return true;
        }

        internal static MethodInfo findMessage(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message) { found = m; break; }
                if (found != null) break;
            }
            messages[key] = found;
            return found;
        }

        internal static void logException(string where, Exception e)
        {
            string frame = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Debug.Log("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message + " " + frame);
        }

        internal static void awakeTree(GameObject go)
        {
            if (building || go.isPrefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken || c.destroyed) continue;
                c.awoken = true;
                if (c is MonoBehaviour) send((MonoBehaviour)c, "Awake");
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform.children.ToArray()) awakeTree(child.gameObject);
        }

        private static int sceneIndex(string name)
        {
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i].Key == name) return i;
            return -1;
        }

        internal static void requestLoad(string name, bool additive)
        {
            int index = sceneIndex(name);
            if (index < 0)
            {
                Debug.Log("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            requestLoad(index, additive);
        }

        internal static void requestLoad(int index, bool additive)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.Log("Level " + index + " couldn't be loaded.");
                return;
            }
            pendingLoads.Add(new KeyValuePair<int, bool>(index, additive));
        }

        private static void loadNow(int index, bool additive, bool sendLoaded)
        {
            if (!additive)
            {
                foreach (GameObject go in GameObject.scene.ToArray())
                    if (!go.destroyed && !go.keep && go.transform.parent == null) destroyNow(go);
                Application.loadedLevel = index;
                Application.loadedLevelName = scenes[index].Key;
                Time.levelLoaded();
            }
            int first = GameObject.scene.Count;
            building = true;
            try { scenes[index].Value(); }
            finally { building = false; }
            foreach (GameObject go in GameObject.scene.GetRange(first, GameObject.scene.Count - first))
                if (go.transform.parent == null) awakeTree(go);
            if (sendLoaded) forEachBehaviour(b => send(b, "OnLevelWasLoaded", index), true);
        }

        internal static void scheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.exactTime + delay));
        }

        internal static void destroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) destroyComponent(c);
                go.destroyed = true;
                go.transform.setParentRaw(null);
                GameObject.scene.Remove(go);
                return;
            }
            Component component = obj as Component;
            if (component is Transform) destroyNow(component.gameObject);
            else if (component != null) destroyComponent(component);
            else obj.destroyed = true;
        }

        private static void destroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour && c.awoken) send((MonoBehaviour)c, "OnDestroy");
            c.onDestroyed();
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.stack.Push(routine);
            coroutines.Add(co);
            step(co);
            return co;
        }

        private static void stepCoroutines(bool fixedPhase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (fixedPhase != co.waitsForFixedUpdate || co.lastStepFrame == Time.frameCount) continue;
                if (co.waitsFor != null && !co.waitsFor.done) continue;
                if (co.wakeTime > Time.exactTime + 1e-6) continue;
                step(co);
            }
        }

        private static void step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            co.waitsFor = null;
            co.waitsForFixedUpdate = false;
            co.wakeTime = 0;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    logException("coroutine of " + co.owner.GetType().Name, e);
                    break;
                }
                if (!more) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator) { co.stack.Push((IEnumerator)current); continue; }
                if (current is Coroutine) co.waitsFor = (Coroutine)current;
                else if (current is WaitForSeconds) co.wakeTime = Time.exactTime + ((WaitForSeconds)current).seconds;
                else if (current is WaitForFixedUpdate) co.waitsForFixedUpdate = true;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void addLog(string line) { logLines.Add(line); }

        internal static void addSound(string line) { soundLines.Add(line); }

        // The text screen of the current frame; log lines and sounds since the last call.
        public static string screen()
        {
            StringBuilder sb = new StringBuilder();
            GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
            sb.Append("== scene ").Append(Application.loadedLevelName).Append("  frame ").Append(Time.frameCount)
              .Append("  time ").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture));
            if (Time.timeScale == 0) sb.Append("  (paused)");
            if (cam != null) sb.Append("  camera ").Append(cam.transform.position);
            sb.Append('\n');
            renderGui(sb);
            describeWorld(sb);
            if (describeScene != null) describeScene(sb);
            string banner = GoogleMobileAds.Api.BannerView.describeForScreen();
            if (banner.Length > 0) sb.Append(banner).Append('\n');
            for (; printedLog < logLines.Count; printedLog++) sb.Append("log: ").Append(logLines[printedLog]).Append('\n');
            for (; printedSounds < soundLines.Count; printedSounds++) sb.Append("sound: ").Append(soundLines[printedSounds]).Append('\n');
            return sb.ToString();
        }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// Always reports Android, unlike Unity, which reports the platform it is actually running
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Stored but never read by the frame loop, whereas Unity limits the frame rate to it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) { EngineLoop.requestLoad(name, false); }
        public static void LoadLevel(int index) { EngineLoop.requestLoad(index, false); }
        public static void LoadLevelAdditive(string name) { EngineLoop.requestLoad(name, true); }
        /// <summary>
        /// Only sets the flag that stops EngineLoop.run; Unity closes the player.
        /// </summary>
        public static void Quit() { EngineLoop.quitRequested = true; }
    }

    public static class Time
    {
        internal static double exactTime;
        private static double levelLoadTime;
        public static float timeScale = 1f;
        public static float time { get { return (float)exactTime; } }
        /// <summary>
        /// Time is fixed here: each frame adds 0.02 seconds times timeScale, so deltaTime never
        /// varies as Unity's measured frame time does.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
        /// <summary>
        /// Fixed at 0.02 with no setter, unlike Unity, where fixedDeltaTime can be assigned.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad { get { return (float)(exactTime - levelLoadTime); } }

        internal static void advance()
        {
            frameCount++;
            exactTime += 0.02 * timeScale;
        }

        internal static void levelLoaded() { levelLoadTime = exactTime; }

        internal static void reset()
        {
            exactTime = levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;

        public static Resolution currentResolution
        {
            // Unity reports the display's own mode here; this stub echoes the stored width and
            // height with a fixed refresh rate of 60.
            get { Resolution r = new Resolution(); r.width = width; r.height = height; r.refreshRate = 60; return r; }
        }

        /// <summary>
        /// The fullscreen argument is ignored, and the new size applies at once; Unity applies a
        /// resolution change at a later frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string path
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("UNITY_PREFS");
                if (!string.IsNullOrEmpty(configured)) return configured;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "CavaRacing", "prefs");
            }
        }

        private static Dictionary<string, string> store
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        internal static void reload() { values = null; }

        public static bool HasKey(string key) { return store.ContainsKey(key); }
        public static void SetInt(string key, int value) { store[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { store[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { store[key] = "s" + value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key) { return GetString(key, ""); }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return store.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return store.TryGetValue(key, out v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return store.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        }

        public static void DeleteAll() { store.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in store) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(path, lines);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineLoop.addLog(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the icon among the scene gizmos.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object found;
            return EngineLoop.resources.TryGetValue(path, out found) ? found : null;
        }
    }
}
