// Stand-in for the Unity engine: the few members the game's scripts call, with plain rules. It
// renders nothing: each visible or audible effect writes one line to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool alive = true;

        public static implicit operator bool(Object obj) => obj != null && obj.alive;

        /// <summary>
        /// Unity destroys at the end of the current frame; here the object is dead at once. A
        /// destroyed component also stays in its GameObject's list, where GetComponent still finds
        /// it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.alive = false;
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                GameObject.all.Remove(gameObject);
                gameObject.components.ForEach(c => c.alive = false);
            }
        }

        /// <summary>
        /// Unity also accepts a component and keeps that component's GameObject; this cast throws
        /// for anything but a GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => all.Find(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal static void Print(Component component, string effect) => Console.WriteLine(component.name + ": " + effect);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.routines.Add((this, routine));
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Has no z, unlike Unity's Vector3.
    /// </summary>
    public struct Vector3
    {
        public float x, y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Input
    {
        internal static bool down, up;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.all.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

        // One screen pixel is one world unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class BoxCollider2D : Component
    {
        public Vector2 offset, size;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The collider's offset is taken as its world centre because objects here have no
        /// transform position; Unity adds the offset to the object's position.
        /// </summary>
        public static BoxCollider2D OverlapPoint(Vector2 point) => GameObject.all.Select(g => g.GetComponent<BoxCollider2D>())
            .FirstOrDefault(c => c && Math.Abs(point.x - c.offset.x) <= c.size.x / 2 && Math.Abs(point.y - c.offset.y) <= c.size.y / 2);
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        Sprite current;

        public Sprite sprite
        {
            get { return current; }
            // Setting null throws here on value.name, whereas Unity accepts a null sprite.
            set { current = value; Print(this, "sprite " + value.name); }
        }
    }

    public class Animation : Component
    {
        public void Play() => Print(this, "animation played");
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        bool muted;

        public bool mute
        {
            get { return muted; }
            set
            {
                if (muted != value)
                {
                    Print(this, clip.name + (value ? " muted" : " unmuted"));
                }
                muted = value;
            }
        }

        public void Play() => Print(this, clip.name + (muted ? " playing muted" : " played"));
    }

    /// <summary>
    /// Only ints are kept, and only in memory for the process, whereas Unity stores preferences
    /// between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static string companyName => "DefaultCompany";
        public static string bundleIdentifier => "com.Company.ProductName";

        public static void OpenURL(string url) => Console.WriteLine("Open URL " + url);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public class WaitForSecondsRealtime
    {
        internal float end;

        public WaitForSecondsRealtime(float time) => end = Time.unscaledTime + time;
    }

    /// <summary>
    /// The host's side of the stand-in: it runs frames and feeds the mouse, as Unity's player loop
    /// does.
    /// </summary>
    public static class Engine
    {
        internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();

        public static void Press(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.down = true;
        }

        public static void Release(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.up = true;
        }

        public static void Frame(float deltaTime)
        {
            Time.unscaledTime += deltaTime;
            var due = routines.ToList();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour)
                {
                    behaviour.Call("Update");
                }
            }
            foreach (var entry in due)
            {
                WaitForSecondsRealtime wait = entry.routine.Current as WaitForSecondsRealtime;
                if (entry.owner && wait != null && Time.unscaledTime < wait.end)
                {
                    continue;
                }
                if (!entry.owner || !entry.routine.MoveNext())
                {
                    routines.Remove(entry);
                }
            }
            Input.down = Input.up = false;
        }

        /// <summary>
        /// Empties the scene and the engine's state, as a fresh start of the player.
        /// </summary>
        public static void Reset()
        {
            GameObject.all.ToList().ForEach(Object.Destroy);
            routines.Clear();
            PlayerPrefs.values.Clear();
            Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            SceneManagement.SceneManager.active = 0;
        }

        static List<MonoBehaviour> Behaviours() => GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b).ToList();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int active;

        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        /// <summary>
        /// Unity finishes LoadScene in the next frame; here the old objects are destroyed and
        /// sceneLoaded fires before this call returns.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Console.WriteLine("Scene " + sceneBuildIndex + " loaded");
            GameObject.all.Where(g => !g.kept).ToList().ForEach(Object.Destroy);
            active = sceneBuildIndex;
            sceneLoaded?.Invoke(GetActiveScene());
        }
    }
}
