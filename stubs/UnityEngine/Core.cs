// Stand-in for the Unity engine's object model: objects, game objects, components, transforms and
// MonoBehaviour, with Unity's rule that a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();
        internal virtual void Kill() => destroyed = true;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = source.Clone(parent);
            return original is GameObject ? (T)(object)copy : (T)(object)copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object o)
        {
            if (o) Engine.pendingDestroy.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (o) o.Kill();
        }

        public static void DontDestroyOnLoad(Object o)
        {
            (o as GameObject ?? ((Component)o).gameObject).kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.destroyed = false;
            components.Add(c);
            if (c is MonoBehaviour m) Engine.behaviours.Add(m);
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>
        /// Matches whole names only; Unity's Find also accepts a path with slashes, such as
        /// parent/child.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        internal GameObject Clone(Transform parent)
        {
            GameObject go = new GameObject(name) { tag = tag, active = active };
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            go.transform.rotation = transform.rotation;
            go.transform.SetParent(parent);
            foreach (Component c in components.Where(c => !(c is Transform) && !c.destroyed).ToList())
            {
                // MemberwiseClone copies field values as they are, so a copied script still refers
                // to the original's child objects. Unity's Instantiate redirects references within
                // the cloned hierarchy to the copies.
                Component k = (Component)c.Copy();
                if (k is MonoBehaviour m) m.awoken = m.started = false;
                go.Attach(k);
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Clone(go.transform);
            return go;
        }

        internal override void Kill()
        {
            if (destroyed) return;
            base.Kill();
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children.ToList()) child.gameObject.Kill();
            transform.parent?.children.Remove(transform);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void Kill()
        {
            base.Kill();
            gameObject?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Only the parent's position is added. Unlike in Unity, the parent's rotation and
            // scale neither move nor stretch the child.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);

        /// <summary>For the host: puts this transform under a parent, keeping its local position.</summary>
        public void SetParent(Transform p)
        {
            // Unity's SetParent(parent) keeps the world position by default; nothing is adjusted
            // here.
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Sent at once; a coroutine that yields it resumes on the next frame.</summary>
    public class AsyncOperation : YieldInstruction { }
}
