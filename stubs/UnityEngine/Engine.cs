// Stand-in for the Unity player loop, driven by the host: one Frame() is 0.02 s of game time
// (Awake/Start, FixedUpdate, the 2D physics step, Update, coroutines, deferred destroys, then a
// deferred scene load through the builders the host registers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float deltaTime = 0.02f;
        public static double time { get; private set; }
        static int frame;
        public static string scene { get; private set; }
        /// <summary>Where the game's console lines go.</summary>
        public static Action<string> Print = Console.WriteLine;
        /// <summary>Exceptions thrown by the scripts, as Unity would log them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>For the host: every live game object, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static string pendingScene;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public int frame;
            public bool done;
        }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Clears every object, coroutine, saved preference and input state.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) o.Kill();
            behaviours.Clear(); routines.Clear(); pendingDestroy.Clear(); Errors.Clear();
            Physics2D.touching.Clear();
            pendingScene = null; scene = null; time = 0; frame = 0;
            PlayerPrefs.DeleteAll();
            Input.Clear();
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent is null && !o.kept).ToList()) o.Kill();
            scene = name;
            Print("[scene] " + name);
            builders[name]();
            StartPending();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / deltaTime); i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            time += deltaTime;
            StartPending();
            // FixedUpdate runs exactly once per Frame here, in step with the single physics step;
            // Unity may call it zero or several times in one rendered frame.
            foreach (MonoBehaviour b in behaviours.ToList()) if (b.started && Live(b)) Send(b, "FixedUpdate");
            Physics2D.Step(deltaTime);
            foreach (MonoBehaviour b in behaviours.ToList()) if (b.started && Live(b)) Send(b, "Update");
            foreach (Routine r in routines.ToList()) if (!r.done && r.frame != frame && time >= r.until - 1e-6) Advance(r);
            routines.RemoveAll(r => r.done);
            Input.EndFrame();
            foreach (Object o in pendingDestroy.ToList()) o.Kill();
            pendingDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void StartPending()
        {
            while (true)
            {
                List<MonoBehaviour> awake = behaviours.Where(b => !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
                foreach (MonoBehaviour b in awake) if (!b.destroyed) { b.awoken = true; Send(b, "Awake"); }
                List<MonoBehaviour> start = behaviours.Where(b => b.awoken && !b.started && Live(b)).ToList();
                if (awake.Count == 0 && start.Count == 0) return;
                foreach (MonoBehaviour b in start) if (Live(b)) { b.started = true; Send(b, "Start"); }
            }
        }

        /// <summary>Calls a message (a method found by name, private or public) on every live script of the object.</summary>
        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) if (Live(b)) Send(b, message, arg);
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
                methods[(type, message)] = m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n').FirstOrDefault());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            Advance(r);
            if (!r.done) routines.Add(r);
            return new Coroutine();
        }

        static void Advance(Routine r)
        {
            // Only destruction of the owner ends a coroutine here; Unity also stops a script's
            // coroutines when its object is deactivated, while this stub keeps advancing them.
            if (r.owner.destroyed) { r.done = true; return; }
            try
            {
                if (!r.body.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e) { r.done = true; Fail(e); return; }
            r.frame = frame;
            // Anything yielded other than WaitForSeconds resumes on the next frame here, including
            // a nested Coroutine or an operation; Unity instead waits for a yielded Coroutine or
            // operation to finish.
            r.until = r.body.Current is WaitForSeconds w ? time + w.seconds : 0;
        }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

        internal static void Step(float dt)
        {
            List<Component> live = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(c => !c.destroyed).ToList();
            foreach (Rigidbody2D body in live.OfType<Rigidbody2D>())
            {
                body.velocity.y += -9.81f * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
            }
            List<Collider2D> colliders = live.OfType<Collider2D>().Where(c => c.enabled).ToList();
            Rigidbody2D[] bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] bounds = colliders.Select(c => c.bounds).ToArray();
            List<(Collider2D, Collider2D)> now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (bodies[j] == bodies[i] || (bodies[j] != null && j < i)) continue;
                    if (Overlap(bounds[i], bounds[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = new HashSet<(Collider2D, Collider2D)>(now);
            // Solid contacts only lift a falling body onto the other box. No OnCollisionEnter2D is
            // sent, and triggers get no OnTriggerStay2D or OnTriggerExit2D, all of which Unity
            // sends.
            foreach ((Collider2D a, Collider2D b) in now)
            {
                if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    if (before.Contains((a, b))) continue;
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else if (a.attachedRigidbody.velocity.y < 0) RestOn(a, b);
                else if (b.attachedRigidbody != null && b.attachedRigidbody.velocity.y < 0) RestOn(b, a);
            }
        }

        static void RestOn(Collider2D faller, Collider2D ground)
        {
            Rigidbody2D body = faller.attachedRigidbody;
            body.transform.position += new Vector3(0, ground.bounds.max.y - faller.bounds.min.y, 0);
            body.velocity.y = 0;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        /// <summary>
        /// Sleep does nothing and mass is never read here, so gravity keeps acting every step,
        /// unlike Unity, where Sleep halts the body until it is woken.
        /// </summary>
        public void Sleep() { }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector2 s = size;
                // Offset is added unscaled and rotation is ignored here, unlike Unity, which
                // applies the transform's scale and rotation to both offset and size.
                for (Transform t = transform; t != null; t = t.parent) s = new Vector2(s.x * Math.Abs(t.localScale.x), s.y * Math.Abs(t.localScale.y));
                return new Bounds(transform.position + (Vector3)offset, s);
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }
}
