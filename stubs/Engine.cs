// Stand-in for the Unity engine (UnityEngine), not Unity's code: the objects, messages, frames,
// coroutines and triggers that the game's scripts use. Engine is the stand-in's own entry for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool Gone(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The cast makes destroying a component throw InvalidCastException in this stub, whereas
        /// Unity removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
        public static void DestroyImmediate(Object obj) => Engine.Kill((GameObject)obj);
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).scene = "DontDestroyOnLoad";
        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>().FirstOrDefault();

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy((original as Component)?.gameObject ?? original as GameObject, copies);
            copy.name += "(Clone)";
            copy.transform.SetParent(parent, false);
            Engine.Awaken();
            return (T)copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            // Components are copied memberwise, so references to objects inside the copied prefab
            // still point at the originals, whereas Unity remaps them to the copies.
            var go = new GameObject(source.name) { tag = source.tag, active = source.active };
            copies[source] = go;
            copies[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            foreach (Component c in source.components.Skip(1))
            {
                Component k = c.Clone();
                k.gameObject = go;
                if (k is MonoBehaviour m)
                {
                    m.awoken = m.started = false;
                }
                go.components.Add(k);
                copies[c] = k;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copies).transform.SetParent(go.transform, false);
            }
            return go;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal string scene;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            scene = Engine.building ?? Engine.activeScene;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        internal string Scene => transform.parent == null ? scene : transform.parent.gameObject.Scene;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// No OnEnable or OnDisable message is sent here, while Unity sends one when the active
        /// state changes.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Add(typeof(T));
            if (Engine.building == null)
            {
                Engine.Awaken();
            }
            return c;
        }

        Component Add(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>())
            {
                if (!components.Any(r.type.IsInstanceOfType))
                {
                    Add(r.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable message, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector2 localPosition;
        public Transform GetChild(int index) => children[index];

        public Vector2 position
        {
            // Positions only add up offsets, with no rotation or scale as Unity's Transform
            // applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector2 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public void Translate(Vector2 translation) => localPosition += translation;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100f;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header) { }
    }

    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>The stand-in's own calls for the host: frames, prefabs, a clean slate.</summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public double until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static string building, activeScene;
        static int frame;
        static double now;

        /// <summary>Every component of type T on an active object, in the order the objects were made.</summary>
        public static IEnumerable<T> Find<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>Takes an object out of the world, as a prefab asset: it is only copied.</summary>
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            return go;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                Kill(go);
            }
            routines.Clear();
            touching.Clear();
            doomed.Clear();
            SceneManager.loaded.Clear();
        }

        /// <summary>Runs the game for that many seconds, in frames of 1/60 s.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            frame++;
            Time.deltaTime = 1f / 60;
            now += Time.deltaTime;
            List<MonoBehaviour> live = Find<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy))
            {
                Send(b, "Update");
            }
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.destroyed)
                {
                    routines.Remove(r);
                }
                else if (r.frame < frame && now >= r.until)
                {
                    Step(r);
                }
            }
            Triggers();
            foreach (GameObject go in doomed.ToList())
            {
                Kill(go);
            }
            doomed.Clear();
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            r.until = now + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0) - 1e-5;
        }

        static void Triggers()
        {
            List<Collider2D> colliders = Find<Collider2D>().Where(c => c.enabled).ToList();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Vector2 d = a.transform.position - b.transform.position;
                    // Any two enabled overlapping colliders count here, with no isTrigger flag or
                    // Rigidbody2D needed, unlike Unity.
                    if (Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y)
                    {
                        overlapping.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in overlapping.Except(touching))
            {
                SendAll(a.gameObject, "OnTriggerEnter2D", b);
                SendAll(b.gameObject, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in touching.Except(overlapping))
            {
                SendAll(a.gameObject, "OnTriggerExit2D", b);
                SendAll(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = overlapping;
        }

        internal static void Awaken()
        {
            foreach (MonoBehaviour b in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList()))
            {
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        internal static void Kill(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Kill(child.gameObject);
            }
            go.destroyed = true;
            objects.Remove(go);
            go.transform.parent?.children.Remove(go.transform);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
        }

        /// <summary>A message to every script on the object, by name, as Unity sends them.</summary>
        internal static void SendAll(GameObject go, string message, params object[] args)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message, args);
            }
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
