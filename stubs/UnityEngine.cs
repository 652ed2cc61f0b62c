// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts
// and the example call, run on engine time. The host (example/, tests/) drives it through Host:
// it registers the scenes, runs frames and gives the touches. No rendering, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The engine's side that the host drives: scenes in build order, frames and input.
    /// </summary>
    public static class Host
    {
        public const float step = 0.02f;
        /// <summary>Where what a player would see is told: texts, panels, new objects, colours, scenes.</summary>
        public static Action<string> trace;
        public static bool quitRequested;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1;
        internal static int? sceneToLoad;
        internal static bool building;
        internal static Touch[] touches = new Touch[0];
        internal static long frame;

        public static void AddScene(string name, Action build) { scenes.Add((name, build)); }

        /// <summary>Takes a GameObject out of the scene, as a prefab: no Start, no Update, not found.</summary>
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            return go;
        }

        /// <summary>A scene object by name, active or not, as a button's event holds it.</summary>
        public static GameObject Find(string name) => objects.FirstOrDefault(o => o.name == name);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / step); i++) Frame();
        }

        /// <summary>One frame: Start and Update, then coroutines, then destruction and scene loading.</summary>
        public static void Frame(params Touch[] frameTouches)
        {
            frame++;
            touches = frameTouches;
            foreach (GameObject go in objects.ToArray())
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!go.activeSelf || go.gone) continue;
                    if (!b.started) { b.started = true; b.Call("Start"); }
                    b.Call("Update");
                }
            }
            foreach (Coroutine r in routines.ToArray()) r.Step();
            routines.RemoveAll(r => r.done);
            DestroyPending();
            if (sceneToLoad != null) LoadPending();
        }

        internal static void Trace(GameObject go, string what)
        {
            if (!building && objects.Contains(go)) trace?.Invoke(go.name + what);
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                GameObject go = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (go.gone) continue;
                objects.Remove(go);
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && b.awake) b.Call("OnDestroy");
                    c.gone = true;
                }
                go.gone = true;
            }
        }

        static void LoadPending()
        {
            int index = sceneToLoad.Value;
            sceneToLoad = null;
            toDestroy.AddRange(objects);
            DestroyPending();
            routines.Clear();
            activeScene = index;
            building = true;
            scenes[index].build();
            building = false;
            trace?.Invoke("Scene " + scenes[index].name + " loaded");
            foreach (GameObject go in objects.ToArray()) go.WakeAll();
        }
    }

    public class Object
    {
        public string name;
        internal bool gone;

        static bool IsNull(Object o) => (object)o == null || o.gone;
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object Clone() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, Quaternion.identity);

        /// <summary>A copy of the object and of its components, field values carried over, put into the scene.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            // Only components are copied, shallowly by MemberwiseClone; child transforms are not,
            // unlike Unity, which clones the whole hierarchy.
            foreach (Component c in original.components)
            {
                Component clone = (Component)c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            Host.Trace(copy, " appears");
            copy.WakeAll();
            return copy;
        }

        /// <summary>Destroyed at the end of the frame, then OnDestroy is called.</summary>
        public static void Destroy(GameObject obj)
        {
            if (obj != null) Host.toDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Component =>
            Host.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Host.Trace(this, value ? " shown" : " hidden");
            // Hiding calls no OnDisable here, unlike Unity; showing calls OnEnable, and Awake the
            // first time.
            WakeAll();
        }

        internal void WakeAll()
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Wake(b);
        }

        /// <summary>Awake the first time the component is active in the scene, OnEnable each time.</summary>
        internal void Wake(MonoBehaviour b)
        {
            if (!active || Host.building || !Host.objects.Contains(this)) return;
            if (!b.awake) { b.awake = true; b.Call("Awake"); }
            b.Call("OnEnable");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            // Unity runs Awake and OnEnable inside AddComponent; here that is skipped during a
            // scene build, which wakes every object afterwards, and skipped for objects removed by
            // Host.Prefab.
            if (c is MonoBehaviour b) Wake(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// An undefined tag gives an empty array here, whereas Unity throws; only the object's own
        /// active flag is checked, not its parents'.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.active && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0, 0, 1);
        Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public int childCount => children.Count;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored, and position stays a world position whatever the
            // parent, unlike Unity.
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        /// <summary>
        /// Only forward is set, since no rotation exists; a target at the object's own position
        /// gives a zero forward, which Unity's forward never is.
        /// </summary>
        public void LookAt(Vector3 target) { forward = (target - position).normalized; }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    /// <summary>
    /// A routine run to its first yield when started, then resumed by the frames: after a
    /// WaitForSeconds, once a yielded Coroutine has ended, otherwise on the next frame.
    /// </summary>
    public class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        float resumeAt;
        Coroutine waitFor;
        long lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            Host.routines.Add(this);
            Advance();
        }

        internal void Step()
        {
            // Only the owner's destruction ends a routine here; Unity also stops a routine when
            // the owner's GameObject is deactivated.
            if (owner.gone) done = true;
            if (done || lastFrame == Host.frame || (waitFor != null && !waitFor.done) || Time.time + 1e-4f < resumeAt) return;
            Advance();
        }

        void Advance()
        {
            lastFrame = Host.frame;
            waitFor = null;
            resumeAt = 0;
            if (!routine.MoveNext()) { done = true; return; }
            if (routine.Current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            waitFor = routine.Current as Coroutine;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time => (float)(Host.frame * (double)Host.step);
        /// <summary>
        /// A fixed 0.02 s per frame, and time is the frame count times that, unlike Unity, where
        /// both follow real elapsed time.
        /// </summary>
        public static float deltaTime => Host.step;
    }

    /// <summary>Kept in a small JSON file, written on each change.</summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.json";
        static Dictionary<string, string> values;

        /// <summary>The file the prefs are kept in; setting it reads that file.</summary>
        public static string path { get { return file; } set { file = value; values = null; } }

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Written to disk on every set here; Unity writes on PlayerPrefs.Save or at quit.
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>The touches that the host gave for the current frame.</summary>
    public static class Input
    {
        public static Touch[] touches => Host.touches;
        public static int touchCount => Host.touches.Length;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
        /// <summary>
        /// Never returns max, because NextDouble stays below 1; Unity's float Range and value can
        /// return their upper end.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
        public static float value => (float)generator.NextDouble();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 up => new Vector2(0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3(0, 0, 0);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            return toTarget.magnitude <= maxDistanceDelta ? target : current + toTarget.normalized * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Carries no rotation here; Unity's identity is the rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Ceil(float f) => (float)Math.Ceiling(f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);

        public float this[int index]
        {
            get { return index == 0 ? r : index == 1 ? g : index == 2 ? b : a; }
            set { if (index == 0) r = value; else if (index == 1) g = value; else if (index == 2) b = value; else a = value; }
        }

        public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public class Material
    {
        internal GameObject owner;
        Color value = Color.white;
        public Color color { get { return value; } set { this.value = value; Host.Trace(owner, " colour " + value); } }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material m;
        public Material material => m ??= new Material { owner = gameObject };
    }

    public class Light : Component
    {
        Color value = Color.white;
        public Color color { get { return value; } set { this.value = value; Host.Trace(gameObject, " colour " + value); } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored here; Unity adds it along with the component.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static void Quit()
        {
            Host.quitRequested = true;
            Host.trace?.Invoke("Application quit");
        }
    }

    /// <summary>
    /// No leaderboard or achievement service is here: each report is kept and printed, and the
    /// callback is told it failed.
    /// </summary>
    public static class Social
    {
        public static readonly List<(string id, double value)> reports = new List<(string, double)>();

        public static void ReportScore(long score, string board, Action<bool> callback) { Report(board, score, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Report(achievementID, progress, callback); }

        static void Report(string id, double value, Action<bool> callback)
        {
            reports.Add((id, value));
            Console.WriteLine("Social report " + id + ": " + value + " (no sign-in service)");
            callback(false);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        string value = "";
        public string text { get { return value; } set { this.value = value; Host.Trace(gameObject, ": " + value); } }
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Does nothing here; Unity's EventTrigger runs the callbacks registered for PointerDown.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>Loads at the end of the frame: the running scene's objects are destroyed, then the new one is built.</summary>
    public static class SceneManager
    {
        /// <summary>
        /// An unknown name gives index -1, which throws at the end of the frame, after the running
        /// scene's objects are already destroyed; Unity logs an error and stays in the scene.
        /// </summary>
        public static void LoadScene(string sceneName) { LoadScene(Host.scenes.FindIndex(s => s.name == sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Host.sceneToLoad = sceneBuildIndex; }
        public static Scene GetActiveScene() => new Scene { name = Host.scenes[Host.activeScene].name, buildIndex = Host.activeScene };
    }
}

namespace UnityEngine.Assertions
{
    // SurvivalManager has a using of this namespace; nothing in it is called.
    public static class Assert { }
}
