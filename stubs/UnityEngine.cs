// Stand-in for the Unity engine (not rebuilt): only the members the scripts call, plus a small
// player loop that the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            // Here a component is taken off its object at once, while Unity destroys objects only
            // after the current update loop.
            if (obj is Component component) component.gameObject.components.Remove(component);
        }

        /// <summary>
        /// Unlike Unity, the clone is always active even when the original is not. It gets no
        /// children or parent, and its components keep any references to the original's objects.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copy.Add(component.Clone());
            }
            copy.transform.localScale = source.transform.localScale;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.objects.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            component.started = false;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A method that no component has is skipped silently here, while Unity logs an error by
        /// default.
        /// </summary>
        public void SendMessage(string method)
        {
            foreach (Component component in components.ToArray()) Player.Call(component, method);
        }

        public static GameObject Find(string name)
        {
            return Player.objects.Find(o => o.activeInHierarchy && !o.destroyed && o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        internal Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) { Player.Run(this, routine); }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Local position is simply the world position, ignoring the parent, unlike Unity.
        /// </summary>
        public Vector3 localPosition { get { return position; } set { position = value; } }
        public void Translate(Vector3 translation) { position = position + translation; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 right = new Vector3(1f, 0f);
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static readonly Quaternion identity = new Quaternion();
        /// <summary>
        /// Euler only stores the three angles. Unity builds a real rotation and reads eulerAngles
        /// back in the range 0 to 360.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color yellow = new Color { r = 1f, g = 0.92f, b = 0.016f, a = 1f };
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Cos(float f) { return MathF.Cos(f); }
        public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
        public static int RoundToInt(float f) { return (int)MathF.Round(f); }
        public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
        public static bool Approximately(float a, float b)
        {
            return MathF.Abs(b - a) < MathF.Max(1e-6f * MathF.Max(MathF.Abs(a), MathF.Abs(b)), float.Epsilon * 8f);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static int Range(int min, int max) { return generator.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        public static float time;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // The host fills these for one frame.
    public static class Input
    {
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    }

    // A 320x480 screen centred on the world origin, one unit a pixel.
    public class Camera
    {
        public static readonly Camera main = new Camera();
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x - 160f, p.y - 240f, p.z); }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static bool quit;
        public static void LoadLevel(int index) { Player.nextScene = index; }
        public static void Quit() { quit = true; Console.WriteLine("application quit"); }
        public static void OpenURL(string url) { Console.WriteLine("open " + url); }
    }

    // Kept in a file in the working folder once saved, and read back on the next start.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static readonly Dictionary<string, string> values = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) { return values.TryGetValue(key, out string v) ? int.Parse(v) : 0; }
        public static string GetString(string key) { return values.TryGetValue(key, out string v) ? v : ""; }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void Save() { File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value)); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only .txt files under Resources load, always as TextAsset. A missing file throws
            // here, where Unity returns null.
            return new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) };
        }
    }

    public class TextAsset : Object { public string text; }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class SpriteRenderer : Component { public Sprite sprite; }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound " + clip.name); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HideInInspector : Attribute { }

    // The player loop: scenes by build index, Start once then Update on active components,
    // coroutines on scaled time, a scene switch at the next frame, destroyed objects removed.
    public static class Player
    {
        public static readonly List<Action> scenes = new List<Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static int nextScene = -1;
        static readonly List<(MonoBehaviour owner, IEnumerator body, float until)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

        /// <summary>
        /// No Awake, OnEnable or LateUpdate is called, unlike Unity, and every frame is a fixed
        /// 1/60 second times timeScale.
        /// </summary>
        public static void Frame()
        {
            if (nextScene >= 0)
            {
                objects.Clear();
                routines.Clear();
                Application.loadedLevel = nextScene;
                nextScene = -1;
                scenes[Application.loadedLevel]();
            }
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            foreach (Component c in Live().Where(c => !c.started).ToList())
            {
                c.started = true;
                Call(c, "Start");
            }
            foreach (Component c in Live().ToList())
            {
                if (Alive(c)) Call(c, "Update");
            }
            foreach (var r in routines.ToList())
            {
                if (Alive(r.owner) && Time.time >= r.until)
                {
                    routines.Remove(r);
                    Run(r.owner, r.body);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            Input.touches.Clear();
            Input.keys.Clear();
        }

        static IEnumerable<Component> Live() { return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components); }

        static bool Alive(Component c) { return !c.destroyed && !c.gameObject.destroyed && c.gameObject.activeInHierarchy; }

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            if (body.MoveNext())
            {
                // A routine started in Start or Update resumes in the same frame's routine pass,
                // and any yield other than WaitForSeconds waits nothing. In Unity, yield null
                // waits until the next frame.
                float wait = body.Current is WaitForSeconds w ? w.seconds : 0f;
                routines.Add((owner, body, Time.time + wait));
            }
        }

        // Like the engine, an exception in one script is logged and the frame goes on.
        internal static void Call(Component component, string method)
        {
            MethodInfo m = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
