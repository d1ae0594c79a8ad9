// Stand-in for the Unity engine: not Unity, only the members that the game's scripts and the
// example host call, written from those callers. It keeps the scene's objects, sends the scripts
// their messages (Awake, OnEnable, OnDisable, Start, Update), runs coroutines and keeps the clock.
// Nothing is drawn: the host prints what the screen would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's two calls, not Unity's API: load a scene made in code, and play one frame.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        internal static int frame;

        public static void Load(Action build)
        {
            foreach (GameObject go in objects.Where(o => o.activeSelf).ToList())
                foreach (MonoBehaviour script in go.Scripts().Where(s => s.enabled && s.awoken))
                    Send(script, "OnDisable");
            objects.Clear();
            // Time.time starts again at zero on each load, unlike Unity, where it counts from the
            // start of the game and a scene load does not reset it.
            Time.time = 0;
            loading = true;
            build();
            loading = false;
            foreach (GameObject go in objects.Where(o => o.activeSelf).ToList())
                foreach (MonoBehaviour script in go.Scripts())
                    Wake(script);
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour script in Running().Where(s => s.enabled && !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            foreach (MonoBehaviour script in Running().Where(s => s.enabled && s.started))
                Send(script, "Update");
            foreach (MonoBehaviour script in Running())
                script.Resume();
        }

        static List<MonoBehaviour> Running()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.Scripts()).ToList();
        }

        /// <summary>
        /// Awake the first time a script's object is on, then OnEnable unless Awake turned it off.
        /// </summary>
        internal static void Wake(MonoBehaviour script)
        {
            if (!script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            if (script.enabled && script.gameObject.activeSelf)
                Send(script, "OnEnable");
        }

        /// <summary>
        /// Calls a message on a script, public or not, if its class has it. As in Unity, an
        /// exception in a message is logged and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour script, string method, object value = null)
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
                return;
            try
            {
                m.Invoke(script, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference converts to false here; in Unity a destroyed object also converts
        /// to false.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }

        public static T FindObjectOfType<T>() where T : class
        {
            return Engine.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            Engine.objects.Add(this);
        }

        internal IEnumerable<MonoBehaviour> Scripts()
        {
            return components.OfType<MonoBehaviour>().ToList();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            if (Engine.loading)
                return;
            foreach (MonoBehaviour script in Scripts())
            {
                if (value)
                {
                    Engine.Wake(script);
                    continue;
                }
                script.StopAllCoroutines();
                if (script.enabled && script.awoken)
                    Engine.Send(script, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null && activeSelf && !Engine.loading)
                Engine.Wake(script);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            // Transform is not in the component list, so GetComponent<Transform>() gives null
            // here, unlike Unity, which returns the object's transform.
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A message that no script has is skipped silently, unlike Unity's SendMessage, which by
        /// default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour script in Scripts())
                Engine.Send(script, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null && script.awoken && gameObject.activeSelf && !Engine.loading)
                    Engine.Send(script, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        class Routine
        {
            public IEnumerator iterator;
            public float due;
            public int frame;
        }

        List<Routine> routines = new List<Routine>();

        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { iterator = routine };
            routines.Add(r);
            Step(r);
        }

        /// <summary>
        /// Ends this script's running coroutines of the iterator method of that name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            // This matches by the iterator's type name, so it also stops coroutines started from
            // an IEnumerator, unlike Unity, where StopCoroutine(string) stops only coroutines
            // started with StartCoroutine(string).
            routines.RemoveAll(r => r.iterator.GetType().Name.StartsWith("<" + methodName + ">"));
        }

        internal void StopAllCoroutines()
        {
            routines.Clear();
        }

        void Step(Routine r)
        {
            if (!r.iterator.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            WaitForSeconds wait = r.iterator.Current as WaitForSeconds;
            r.due = Time.time + (wait != null ? wait.seconds : 0);
            r.frame = Engine.frame;
        }

        internal void Resume()
        {
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame < Engine.frame && Time.time >= r.due)
                    Step(r);
        }
    }

    public class Transform : Component
    {
        // One position and one rotation: there is no parent math.
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        /// <summary>
        /// Setting parent changes nothing else: turning the parent off leaves this object's scripts
        /// running, unlike Unity, where they stop with the parent.
        /// </summary>
        public Transform parent;

        public Vector3 localPosition
        {
            get { return position; }
            set { position = value; }
        }

        public Quaternion localRotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 right
        {
            get { return new Vector3(1, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>
        /// Degrees about z first, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, 0, 1, 0) * AngleAxis(x, 1, 0, 0) * AngleAxis(z, 0, 0, 1);
        }

        static Quaternion AngleAxis(float degrees, float ax, float ay, float az)
        {
            float half = degrees * MathF.PI / 360f;
            float s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float PingPong(float t, float length)
        {
            float repeated = t - MathF.Floor(t / (length * 2)) * length * 2;
            return length - MathF.Abs(repeated - length);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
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

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Collider : Component
    {
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material[] materials;
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1;
        public bool isPlaying;
    }

    public class Animation : Behaviour
    {
        List<AnimationState> clips = new List<AnimationState>();

        public AnimationState this[string clipName]
        {
            get
            {
                AnimationState state = clips.FirstOrDefault(c => c.name == clipName);
                if (state == null)
                {
                    state = new AnimationState { name = clipName };
                    clips.Add(state);
                }
                return state;
            }
        }

        /// <summary>
        /// Plays the first clip.
        /// </summary>
        public void Play()
        {
            // Plays the first clip registered through the indexer and never sets isPlaying back to
            // false, unlike Unity, where Play() plays the default clip and isPlaying turns false
            // once a clip ends.
            if (clips.Count > 0)
                clips[0].isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float spatialBlend;

        /// <summary>
        /// The text host's speaker: the clip's name goes to the console.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("(sound: " + clip.name + ")");
        }
    }

    /// <summary>
    /// Saved values, kept in a text file in the working directory as key=value lines.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Every SetInt and DeleteAll rewrites this file at once, unlike Unity, which writes
        /// PlayerPrefs to disk only on Save or when the application quits.
        /// </summary>
        const string file = "playerprefs.txt";
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs()
        {
            if (prefs == null)
            {
                prefs = new Dictionary<string, int>();
                if (File.Exists(file))
                    foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('=')))
                        prefs[pair[0]] = int.Parse(pair[1]);
            }
            return prefs;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Prefs().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs()[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Prefs().Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Scrollbar : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}
