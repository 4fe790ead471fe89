// Stand-in for the Unity engine (UnityEngine), not the engine: the objects, components and host loop
// that the game's scripts use. It sends the MonoBehaviour messages, steps frames and coroutines and
// loads scenes built in code; it simulates no physics and renders nothing.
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

        static bool Dead(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : Dead(this) && o is null;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(GameObject obj) => Host.destroyQueue.Add(obj);
        public static void DestroyImmediate(GameObject obj) => Host.DestroyNow(obj);
        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;
        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, Quaternion.identity);

        /// <summary>
        /// Copies the hierarchy with every component's public fields; references into the copied
        /// hierarchy point at the copies. The copy goes live at once: Awake and OnEnable, no Start.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored here, and only public fields that are not readonly
            // are copied. Unity applies the rotation and also copies private [SerializeField]
            // fields.
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in Fields(c))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(c, mapped);
            copy.transform.position = position;
            Host.GoLive(copy);
            return copy;
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localScale = src.transform.localScale;
            g.transform.eulerAngles = src.transform.eulerAngles;
            g.transform.Attach(parent);
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                // Arrays are cloned shallowly, and every other reference, a List included, is
                // shared with the original. Unity's serializer gives the copy its own lists.
                foreach (FieldInfo f in Fields(c))
                    f.SetValue(n, f.GetValue(c) is Array a ? a.Clone() : f.GetValue(c));
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
                Copy(child.gameObject, g.transform, map);
            return g;
        }

        static IEnumerable<FieldInfo> Fields(Component c) =>
            c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly);

        public static Object[] FindObjectsOfType(Type type) =>
            Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool live, kept;

        public GameObject(string name = "GameObject") : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (register)
                Host.GoLive(this);
        }

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Host.Tree(this, true).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && live && !Host.loading && activeInHierarchy)
                Host.Enable(b);
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!live)
                return;
            if (was && !value)
                Host.Disable(this);
            else if (!was && activeInHierarchy && !Host.loading)
                Host.Enable(Host.Tree(this, true).ToList());
        }

        /// <summary>Calls the named method, with value, on every MonoBehaviour that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A message with no receiver passes silently here, whereas Unity's default SendMessage
            // logs an error when no behaviour has the method.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                Host.Send(b, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public Transform parent { get => _parent; set => SetParent(value); }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            Attach(p);
            position = world;
        }

        internal void Attach(Transform p)
        {
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }

        public Vector3 lossyScale => _parent is null ? localScale : Mul(_parent.lossyScale, localScale, false);

        public Vector3 position
        {
            // Parent rotation is ignored here, and position only scales and offsets, whereas Unity
            // also rotates by the parent's rotation.
            get => _parent is null ? localPosition : _parent.position + Mul(_parent.lossyScale, localPosition, false);
            set => localPosition = _parent is null ? value : Mul(value - _parent.position, _parent.lossyScale, true);
        }

        public void Rotate(Vector3 eulers) => eulerAngles += eulers;

        static Vector3 Mul(Vector3 a, Vector3 b, bool divide) => divide
            ? new Vector3(a.x / b.x, a.y / b.y, a.z / b.z)
            : new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs to the first yield now, then resumes once a frame after Update.</summary>
        public void StartCoroutine(IEnumerator routine) => Host.Advance(new Host.Routine { owner = this, body = routine });
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The host's part, which the engine does and no script calls: scenes, live objects, messages,
    /// frames, coroutines and input.
    /// </summary>
    public static class Host
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
            public bool stopped;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        internal static string activeScene;

        /// <summary>Every Debug.Log message, in order; what the stand-ins report goes here too.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Set by Application.Quit; no frame runs after it.</summary>
        public static bool Quit { get; internal set; }

        /// <summary>Registers a scene, built in code in place of a scene file.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Makes a hierarchy an asset: not in the scene, no messages, found by nothing.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject g in Tree(root, false))
            {
                g.live = false;
                objects.Remove(g);
            }
            return root;
        }

        /// <summary>Presses mouse button 0 for the next frame.</summary>
        public static void Tap() => Input.tap = true;

        /// <summary>Releases a key in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => Input.released = key;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Quit; i++)
            {
                Time.frameCount++;
                List<MonoBehaviour> behaviours = objects.Where(g => g.activeInHierarchy)
                    .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
                    if (Running(b))
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                foreach (MonoBehaviour b in behaviours.Where(b => b.started))
                    if (Running(b))
                        Send(b, "Update");
                foreach (Routine r in routines.ToList())
                    if (!r.stopped && Time.frameCount > r.frame && Time.time >= r.until)
                        Advance(r);
                Time.time += Time.deltaTime;
                foreach (GameObject g in destroyQueue.ToList())
                    DestroyNow(g);
                destroyQueue.Clear();
                Input.tap = false;
                Input.released = null;
            }
        }

        /// <summary>Removes every object, kept ones too, and what the last run left behind.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList())
                DestroyNow(g);
            destroyQueue.Clear();
            routines.Clear();
            Log.Clear();
            Quit = false;
            Time.time = 0;
            Input.tap = false;
            Input.released = null;
        }

        static bool Running(MonoBehaviour b) => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Runs at once, building and waking the new scene before returning. Unity's
        /// SceneManager.LoadScene completes in the next frame.
        /// </summary>
        internal static void LoadScene(string name)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent is null && !g.kept).ToList())
                DestroyNow(g);
            activeScene = name;
            int first = objects.Count;
            loading = true;
            scenes[name]();
            loading = false;
            Enable(objects.Skip(first).ToList());
        }

        internal static IEnumerable<GameObject> Tree(GameObject root, bool activeOnly)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                if (!activeOnly || child.gameObject.activeSelf)
                    foreach (GameObject g in Tree(child.gameObject, activeOnly))
                        yield return g;
        }

        internal static void GoLive(GameObject root)
        {
            List<GameObject> tree = Tree(root, false).ToList();
            foreach (GameObject g in tree)
            {
                g.live = true;
                objects.Add(g);
            }
            if (!loading)
                Enable(tree);
        }

        /// <summary>Wakes and enables the behaviours of those objects that are active.</summary>
        internal static void Enable(List<GameObject> gameObjects)
        {
            foreach (GameObject g in gameObjects)
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                Send(b, "OnEnable");
        }

        internal static void Disable(GameObject root)
        {
            foreach (GameObject g in Tree(root, true))
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>())
                {
                    if (b.awoken && b.enabled)
                        Send(b, "OnDisable");
                    routines.Where(r => r.owner == b).ToList().ForEach(Stop);
                }
        }

        internal static void DestroyNow(GameObject root)
        {
            if (root.destroyed)
                return;
            if (root.live && root.activeInHierarchy)
                Disable(root);
            foreach (GameObject g in Tree(root, false).ToList())
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour b && b.awoken)
                        Send(b, "OnDestroy");
                    c.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
                routines.Where(r => r.owner.gameObject == g).ToList().ForEach(Stop);
            }
            root.transform.Attach(null);
        }

        static void Stop(Routine r)
        {
            r.stopped = true;
            routines.Remove(r);
        }

        internal static void Advance(Routine r)
        {
            if (!r.body.MoveNext())
            {
                Stop(r);
                return;
            }
            r.frame = Time.frameCount;
            // Any yielded value other than WaitForSeconds waits one frame here, a nested
            // IEnumerator included, which Unity would run and wait on. StartCoroutine also returns
            // no Coroutine handle.
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            if (!routines.Contains(r))
                routines.Add(r);
        }

        /// <summary>Calls a message, public or private, by name, as the engine does.</summary>
        internal static void Send(MonoBehaviour b, string name, object value = null)
        {
            if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
                methods[(b.GetType(), name)] = m =
                    b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/30 second, so time moves 1/30 per Step whatever the clock, whereas Unity
        /// measures each frame.
        /// </summary>
        public static float deltaTime => 1f / 30;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool tap;
        internal static KeyCode? released;
        public static bool GetMouseButtonDown(int button) => button == 0 && tap;
        public static bool GetKeyUp(KeyCode key) => released == key;
    }

    public static class Application
    {
        /// <summary>
        /// Only stored here, since frames run just when Step is called.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Debug.Log("Application quits");
            Host.Quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log.Add(message.ToString());
            Console.WriteLine(message);
        }
    }

    /// <summary>Kept in memory; Save writes them to a plain file that the next start reads back.</summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static readonly Dictionary<string, int> values = File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        /// <summary>
        /// Only ints are held, and nothing reaches the file until Save, whereas Unity also writes
        /// the prefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(path);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Destroys what DontDestroyOnLoad did not keep, then builds the scene again.</summary>
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
