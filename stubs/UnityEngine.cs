// A stand-in for the Unity engine, not Unity itself: only the part of its API that the game's
// scripts, the example and the tests call, and a frame loop (Scene) that sends Unity's messages.
// Nothing is drawn, there are no physics bodies, and AudioSource.Play writes to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy keeps the original's name, whereas Unity's Instantiate appends "(Clone)" to
            // it.
            var copy = original.Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Scene.Add(copy);
            return copy;
        }

        /// <summary>
        /// Destruction happens at once, OnDestroy included; Unity only marks the object and
        /// destroys it after the current Update loop, and it also accepts components here.
        /// </summary>
        public static void Destroy(GameObject obj) => Scene.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Component =>
            Scene.All<T>().FirstOrDefault();

        internal Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake is sent here, unlike Unity, which wakes a component added to an active
            // object at once; this one wakes only when Scene.Add brings its object into play.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Any tag string is accepted and an unmatched one gives null; Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Scene.Live.FirstOrDefault(g => g.tag == tag);

        // Copies the object, its components with their field values and its children, out of play.
        internal GameObject Copy()
        {
            var copy = (GameObject)Clone();
            copy.components = components.Select(c => (Component)c.Clone()).ToList();
            copy.components.ForEach(c => c.gameObject = copy);
            copy.transform.children = new();
            foreach (var child in transform.children) child.gameObject.Copy().transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponentInChildren<T>() where T : Component =>
            Scene.Tree(gameObject).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        internal List<Transform> children = new();

        /// <summary>
        /// Only records the child: unlike Unity, it does not detach it from a former parent, and a
        /// child's position and rotation never follow its parent's.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);
        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only colliders honour this here; scripts get Start, FixedUpdate and Update even when
        /// disabled, while Unity skips those for a disabled behaviour.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);
        public void StartCoroutine(IEnumerator routine) => Scene.Step(new Scene.Routine(this, routine));
    }

    // Overlap is checked as circles of this radius.
    public class Collider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    public class PolygonCollider2D : Collider2D { }
    public class Rigidbody2D : Component { }
    public class Animator : Behaviour { }
    public class SpriteRenderer : Component { }
    public class AudioClip : Object { }
    public class ScriptableObject : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;

        public void Play() => Console.WriteLine($"Playing {clip.name} at volume {volume}");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Atan(float f) => MathF.Atan(f);

        // Goes the short way round.
        public static float LerpAngle(float a, float b, float t) => a + (((b - a) % 360 + 540) % 360 - 180) * Math.Clamp(t, 0, 1);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? new Vector2(x / magnitude, y / magnitude) : default;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);

        // Never overshoots the target.
        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var toTarget = target - current;
            return toTarget.magnitude <= maxDistanceDelta ? target : current + toTarget.normalized * maxDistanceDelta;
        }

    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? new Vector3(x / magnitude, y / magnitude, z / magnitude) : default;

        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        /// <summary>
        /// Prints x and y only; Unity's Vector3 also prints z.
        /// </summary>
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }
        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        // Within 0..360.
        private static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    // The engine's part: what is in play, the frame loop and the end of the scene.
    public static class Scene
    {
        internal record Routine(MonoBehaviour Owner, IEnumerator Steps)
        {
            public double Until;
        }

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<Routine> Routines = new();
        private static HashSet<(Collider2D, Collider2D)> _touching = new();
        private static double _time;

        public static List<GameObject> Live { get; } = new();

        // Brings objects and their children into play, then wakes them, as loading a scene does.
        public static void Add(params GameObject[] objects)
        {
            var added = objects.SelectMany(Tree).ToList();
            Live.AddRange(added);
            added.ForEach(g => Send(g, "Awake"));
        }

        // One frame of dt seconds.
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            _time += dt;
            foreach (var script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            // FixedUpdate runs exactly once per frame with the frame's dt, whereas Unity runs it
            // zero or more times per frame at a fixed timestep.
            Scripts().ForEach(s => Send(s, "FixedUpdate"));
            Triggers();
            Scripts().ForEach(s => Send(s, "Update"));
            foreach (var routine in Routines.Where(r => r.Until <= _time).ToList())
                if (routine.Owner) Step(routine);
        }

        // Destroys every object left, as unloading does.
        public static void End() => Live.ToList().ForEach(g => { if (g) Destroy(g); });

        // Sets fields by name, private ones of base classes included, as a scene file does.
        public static void Set(object target, params (string name, object value)[] fields)
        {
            foreach (var field in fields) ((FieldInfo)Member(target.GetType(), field.name)).SetValue(target, field.value);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            root.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(root);

        internal static void Destroy(GameObject obj)
        {
            foreach (var g in Tree(obj))
            {
                Send(g, "OnDestroy");
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                Live.Remove(g);
            }
            Routines.RemoveAll(r => !r.Owner);
        }

        // Runs a coroutine up to its next yield.
        internal static void Step(Routine routine)
        {
            Routines.Remove(routine);
            if (!routine.Steps.MoveNext()) return;
            routine.Until = _time + (routine.Steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            Routines.Add(routine);
        }

        internal static IEnumerable<T> All<T>() => Live.SelectMany(g => g.components).OfType<T>();
        private static List<MonoBehaviour> Scripts() => All<MonoBehaviour>().ToList();

        // Enter on the first frame that two colliders overlap, Stay while they do, Exit when they part.
        private static void Triggers()
        {
            // Any two enabled colliders can trigger here; Unity needs a Rigidbody2D on one of them
            // and a collider set as trigger.
            var colliders = All<Collider2D>().Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].transform.position - colliders[j].transform.position).magnitude < colliders[i].radius + colliders[j].radius)
                        touching.Add((colliders[i], colliders[j]));
            foreach (var pair in touching) Touch(pair, _touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in _touching.Except(touching)) Touch(pair, "OnTriggerExit2D");
            _touching = touching;
        }

        private static void Touch((Collider2D a, Collider2D b) pair, string message)
        {
            Send(pair.a.gameObject, message, pair.b);
            Send(pair.b.gameObject, message, pair.a);
        }

        private static void Send(GameObject g, string message, params object[] args) =>
            g.components.OfType<MonoBehaviour>().ToList().ForEach(s => Send(s, message, args));

        // Only the most-derived class that declares the message gets it.
        private static void Send(MonoBehaviour script, string message, params object[] args)
        {
            if (script && Member(script.GetType(), message) is MethodInfo method) method.Invoke(script, args);
        }

        private static MemberInfo Member(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.GetMember(name, Declared).FirstOrDefault() is MemberInfo member) return member;
            return null;
        }
    }
}
