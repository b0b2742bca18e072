// Stand-in for the Unity engine (UnityEngine): a plain in-memory object model, scenes and frame loop
// that a console host drives, so the game's scripts run without Unity. No rendering, physics or audio:
// what a player would see or hear is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Plain in-memory model of Unity objects, scenes and the player loop, stepped by Engine.Frame;
    /// unlike Unity, where Destroy waits until after the current frame's updates, Destroy here
    /// takes effect at once, so a destroyed object already reads as false on the next line.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            if (o is GameObject g)
            {
                g.transform.SetParent(null);
                foreach (GameObject d in g.Tree().ToList())
                {
                    d.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList().ForEach(b => Engine.Call(b, "OnDestroy"));
                    d.destroyed = true;
                    d.components.ForEach(c => c.destroyed = true);
                    Engine.all.Remove(d);
                }
            }
            else if (o is Component c)
            {
                // Destroying a lone component here never calls its OnDestroy, whereas Unity calls
                // OnDestroy on a destroyed MonoBehaviour.
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        public static void DontDestroyOnLoad(Object o) => ((o as GameObject) ?? ((Component)o).gameObject).SetScene(Engine.keep);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = (original as GameObject) ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = source.Copy(map, null);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped))
                            f.SetValue(c, mapped);
            copy.SetScene(SceneManager.GetActiveScene());
            Engine.Awake(copy.Tree());
            return (T)map[original];
        }

        /// <summary>
        /// The rotation argument is ignored here, while Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            ((copy as GameObject) ?? ((Component)(Object)copy).gameObject).transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();
        internal Scene scene;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SetScene(Engine.building);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity; turning an object on only runs
        /// Awake on scripts not yet awoken.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                Engine.Awake(Tree());
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity runs Awake at once on a MonoBehaviour added to an active object; this stub does
        /// not, so the script gets neither Awake nor Start until Engine.Awake reaches it.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { name = name };
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public void SendMessage(string method, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, method, value);
        }

        /// <summary>
        /// The options are ignored: with RequireReceiver, Unity logs an error when no script has
        /// the method, which this stub never does.
        /// </summary>
        public void SendMessage(string method, SendMessageOptions options) => SendMessage(method);

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);

        internal void SetScene(Scene s)
        {
            foreach (GameObject g in Tree())
            {
                if (g.scene is null && s is not null)
                    Engine.all.Add(g);
                g.scene = s;
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = g;
            map[transform] = g.transform;
            g.transform.SetParent(parent);
            g.transform.local = transform.local;
            foreach (Component c in components.Where(c => c is not Transform))
            {
                Component k = c.Clone();
                k.gameObject = g;
                g.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(map, g.transform);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal Vector3 local;
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Positions only add parent offsets; Unity's also apply the parent's rotation and
            // scale.
            get => parent is null ? local : parent.position + local;
            set => local = parent is null ? value : value - parent.position;
        }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            if (p is not null)
            {
                p.children.Add(this);
                gameObject.SetScene(p.gameObject.scene);
            }
            position = world;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string method) => StartCoroutine((IEnumerator)Engine.Call(this, method));

        public void InvokeRepeating(string method, float delay, float rate) => StartCoroutine(Repeat(method, delay, rate));

        IEnumerator Repeat(string method, float delay, float rate)
        {
            yield return new WaitForSeconds(delay);
            while (true)
            {
                Engine.Call(this, method);
                yield return new WaitForSeconds(rate);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Func<bool> ready;

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            float time = Time.time, real = Time.realtimeSinceStartup;
            int frame = Engine.frame;
            ready = routine.Current switch
            {
                WaitForSeconds w => () => Time.time >= time + w.seconds,
                WaitForSecondsRealtime w => () => Time.realtimeSinceStartup >= real + w.seconds,
                AsyncOperation op => () => op.isDone,
                Coroutine c => () => c.done,
                _ => () => Engine.frame > frame,
            };
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        readonly Action work;
        readonly int frame = Engine.frame;

        internal AsyncOperation(Action work)
        {
            this.work = work;
            Engine.operations.Add(this);
        }

        internal void Tick()
        {
            if (Engine.frame <= frame)
                return;
            progress = 0.9f;
            if (!allowSceneActivation)
                return;
            Engine.operations.Remove(this);
            work();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>What the host calls in place of the engine's player loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly Scene keep = new Scene { name = "DontDestroyOnLoad", loaded = true };
        internal static Scene building;
        internal static int frame;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool quit;

        /// <summary>Adds a scene to the build list: its builder makes the scene's objects.</summary>
        public static void AddScene(string name, Action build) => SceneManager.buildList.Add((name, build));

        public static void Reset()
        {
            all.ToList().ForEach(Object.Destroy);
            routines.Clear();
            operations.Clear();
            keys.Clear();
            SceneManager.Reset();
            PlayerPrefs.data.Clear();
            Pokkt.PokktAds.VideoAd.Reset();
            Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = fixedTime = 0f;
            Time.timeScale = 1f;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            frame = 0;
            quit = false;
        }

        public static IEnumerable<GameObject> Live() => all.Where(g => g.scene.loaded).ToList();

        public static void Press(KeyCode key) => keys.Add(key);

        /// <summary>Reports a trigger contact between two objects' 2D colliders.</summary>
        public static void Touch(GameObject a, GameObject b)
        {
            Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
            if (ca is null || cb is null || !ca.enabled || !cb.enabled || !a.activeInHierarchy || !b.activeInHierarchy)
                return;
            a.SendMessage("OnTriggerEnter2D", cb);
            b.SendMessage("OnTriggerEnter2D", ca);
        }

        /// <summary>Sends a message to every live script, as the engine does for focus and pause.</summary>
        public static void Broadcast(string method, object value)
        {
            foreach (GameObject g in Live())
                g.SendMessage(method, value);
        }

        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Time.realtimeSinceStartup += seconds;
            foreach (AsyncOperation op in operations.ToList())
                op.Tick();
            foreach (MonoBehaviour b in Running().Where(b => b && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
                Send("FixedUpdate");
            Send("Update");
            foreach (Coroutine c in routines.ToList())
            {
                // Only a destroyed owner ends a coroutine here; Unity also stops a behaviour's
                // coroutines when its GameObject is deactivated.
                if (!c.owner)
                    c.done = true;
                else if (!c.done && c.ready())
                    c.Step();
            }
            routines.RemoveAll(c => c.done);
            keys.Clear();
        }

        static List<MonoBehaviour> Running() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

        static void Send(string method)
        {
            foreach (MonoBehaviour b in Running())
                if (b)
                    Call(b, method);
        }

        internal static void Awake(IEnumerable<GameObject> objects)
        {
            foreach (MonoBehaviour b in objects.Where(g => g.scene is { loaded: true } && g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        internal static object Call(object target, string method, object value = null)
        {
            (Type, string) key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public class Collider2D : Behaviour { }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool looping;

        public bool loop
        {
            get => looping;
            set
            {
                looping = value;
                if (value)
                    Debug.Log("Sound: loops " + clip?.name);
            }
        }

        public void Play() => Debug.Log("Sound: plays " + clip?.name);
        public void Stop() => Debug.Log("Sound: stops " + clip?.name);
        public void PlayOneShot(AudioClip c, float volume = 1f) => Debug.Log("Sound: plays " + c?.name);
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string trigger) => Debug.Log("Animator " + name + ": " + trigger);

        public void SetBool(string parameter, bool value)
        {
            bools[parameter] = value;
            Debug.Log("Animator " + name + ": " + parameter + " = " + value);
        }

        internal override Component Clone()
        {
            Animator a = (Animator)base.Clone();
            a.bools = new Dictionary<string, bool>(bools);
            return a;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        /// <summary>
        /// All four components are zero here, whereas Unity's identity has w equal to 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, timeSinceLevelLoad, realtimeSinceStartup;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { Escape, X }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always true here; Unity gives false in a built player.
        /// </summary>
        public static bool isEditor => true;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            Debug.Log("Application quit");
            Engine.quit = true;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and Engine.Reset clears them, whereas Unity keeps PlayerPrefs
        /// between runs.
        /// </summary>
        internal static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => data[key] = value;
        public static string GetString(string key) => data.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetString(string key, string value) => data[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
